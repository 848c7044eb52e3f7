/*
 * Static helper that passes a message string straight to Unity's Debug.Log console output.
 */
using UnityEngine;

namespace Unity
{
    public static class Logout
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }
    }
}
