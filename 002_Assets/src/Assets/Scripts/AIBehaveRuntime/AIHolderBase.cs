using UnityEngine;

namespace Assets.Scripts.AIBehaveRuntime
{
    /// <summary>
    /// Holds one AI object per seat. AIPrefabs is indexed by the AI id the menu offers, and
    /// SelectedAIIndex keeps the id chosen for each seat; each seat plays its own copy of the
    /// chosen prefab.
    /// </summary>
    public class AIHolderBase<TAIObject, TAI, TGame> : zfMonoBehaviourSingleton<AIHolderBase<TAIObject, TAI, TGame>>
        where TAIObject : class, IAIObject<TAI, TGame>
    {
        public GameObject[] AIPrefabs;
        public int[] SelectedAIIndex = new int[4];

        /// <summary>
        /// When set, the AI also plays the seats owned on this machine.
        /// </summary>
        public bool AlwaysAI;

        private GameObject[] instances = new GameObject[4];
        private int[] instanceAI = new int[4];

        /// <summary>
        /// The seat's AI object, as InitAI made it. The AI's thread asks for it, so it makes none:
        /// scene objects are made on the main thread only.
        /// </summary>
        public TAIObject SelectedAI(int seat)
        {
            return instances[seat].GetComponent<TAIObject>();
        }

        public void InitAI(int seat, TGame game, bool forceinit)
        {
            // A seat whose selection changed gets a copy of the newly selected prefab.
            if (instances[seat] == null || instanceAI[seat] != SelectedAIIndex[seat])
            {
                Create(seat);
            }
            instances[seat].GetComponent<TAIObject>().Init(seat, game, forceinit);
        }

        private TAIObject Create(int seat)
        {
            if (instances[seat] != null)
            {
                Destroy(instances[seat]);
            }
            instanceAI[seat] = SelectedAIIndex[seat];
            instances[seat] = Instantiate(AIPrefabs[instanceAI[seat]], transform);
            return instances[seat].GetComponent<TAIObject>();
        }

        public void InitAIs(TGame game, bool forceinit)
        {
            for (int seat = 0; seat < SelectedAIIndex.Length; seat++)
            {
                InitAI(seat, game, forceinit);
            }
        }

        public void ClearAIInstances()
        {
            for (int seat = 0; seat < instances.Length; seat++)
            {
                if (instances[seat] != null)
                {
                    Destroy(instances[seat]);
                }
                instances[seat] = null;
            }
        }
    }
}
