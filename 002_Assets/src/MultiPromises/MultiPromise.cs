/*
 * Combines several promises into one: And resolves when all resolve and rejects when any fails,
 * while Or settles on whichever promise first resolves or fails.
 */
namespace MultiPromises {
    using System.Linq;
    using Promises;

    public static class MultiPromise
    {
    
        public static Promise And(params Promise[] promises)
        {
            var def = new Deferred();
        
            foreach (var promise in promises)
            {
                promise.Done(() =>
                {
                    // Each completion re-checks the whole array, so only the last promise to
                    // resolve triggers the resolve.
                    if (promises.All(p => p.IsResolved))
                        def.Resolve();
                });
                promise.Fail(() =>
                {
                    if (promises.Any(p => p.IsRejected))
                        def.Reject();
                });
            }

            // With no promises no callbacks are attached, and the returned promise stays pending.
            return def.Promise();
        }


        public static Promise Or(params Promise[] promises)
        {
        
            var def = new Deferred();

            foreach (var promise in promises)
            {
                promise.Done(() =>
                {
                    def.Resolve();
                });
                promise.Fail(() =>
                {
                    def.Reject();
                });
            }

            return def.Promise();
        }
    }
}
