/*
 * Every log call goes through Write, which stamps the line with the UTC time and a level prefix,
 * adds it to one shared bounded queue and prints it to the console. TryUploadLog later reads that
 * same queue as one text and posts it through WebServiceHelper.Send.
 */
using System;
using System.Collections.Generic;

using Assets._GarvoVoLibs.Net;

using Promises;

namespace _GarvoVoLibs
{
    /// <summary>
    /// The client's log: each line goes to the console while ParameterHolder.DebugBuild is on, and
    /// the last lines are kept so that a bug report can upload them.
    /// </summary>
    public class Db
    {
        /// <summary>
        /// When a 1001st line comes in, the oldest is dropped, so at most 1000 lines are kept.
        /// </summary>
        private const int KeptLines = 1000;
        private static readonly Queue<string> lines = new Queue<string>();

        protected Db()
        {
        }

        public static void Log(string message, object context = null)
        {
            Write("", message, context);
        }

        public static void LogWarning(string message)
        {
            Write("Warning: ", message, null);
        }

        public static void LogError(string message)
        {
            Write("Error: ", message, null);
        }

        public static void LogException(string message, Exception exception, object context = null)
        {
            Write("Error: ", message + "\n" + exception, context);
        }

        private static void Write(string level, string message, object context)
        {
            // For example "08:15:02 Error: no reply (Lobby)"; the time carries no date.
            string line = DateTime.UtcNow.ToString("HH:mm:ss ") + level + message + (context == null ? "" : " (" + context + ")");
            // The same lock guards the join in TryUploadLog, so the queue never changes while it
            // is being read.
            lock (lines)
            {
                lines.Enqueue(line);
                if (lines.Count > KeptLines)
                {
                    lines.Dequeue();
                }
            }
            // Until a ParameterHolder exists, each line prints.
            if (ParameterHolder.Instance == null || ParameterHolder.Instance.DebugBuild)
            {
                UnityEngine.Debug.Log(line);
            }
        }

        /// <summary>Uploads the kept log with the player's text; a failure gives its reason.</summary>
        public static Promise TryUploadLog(Guid gameId, string text, string gamePrefix)
        {
            string log;
            lock (lines)
            {
                log = string.Join("\n", lines);
            }
            Deferred def = new Deferred();
            // This goes through Send rather than ApiCall, so the reply's text is dropped, and a
            // zero timeout keeps the request's own timeout.
            WebServiceHelper.Instance.Send("UploadLog", "POST", JsonHelper.Serialize(new { GameId = gameId, GamePrefix = gamePrefix, Text = text, Log = log }), true, default(TimeSpan))
                .Done(() => def.Resolve())
                .Fail(reason => def.Reject(reason));
            return def;
        }
    }
}
