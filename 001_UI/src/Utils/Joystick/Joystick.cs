using System.Collections.Generic;
using UnityEngine;

namespace Utils.Joystick
{
    /// <summary>
    /// Values of the on-screen sticks by name ("move": x, y; "attack": view x, y and fire in z).
    /// A stick widget or the host writes them with SetValue; an unknown name reads as zero.
    /// </summary>
    public static class Joystick
    {
        private static Dictionary<string, Vector3> s_values = new Dictionary<string, Vector3>();

        public static Vector3 GetValue(string strName)
        {
            Vector3 vValue;
            if (s_values.TryGetValue(strName, out vValue))
            {
                return vValue;
            }
            return Vector3.zero;
        }

        public static void SetValue(string strName, Vector3 vValue)
        {
            s_values[strName] = vValue;
        }
    }
}
