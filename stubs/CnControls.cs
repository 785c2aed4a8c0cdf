// Stand-in for CnControls, the on-screen stick and buttons, written from the game's calls: it
// reads the buttons and axes that the host sets on UnityEngine.Input.
namespace CnControls
{
    public static class CnInputManager
    {
        public static bool GetButtonDown(string name)
        {
            return UnityEngine.Input.GetButtonDown(name);
        }

        public static bool GetButtonUp(string name)
        {
            return UnityEngine.Input.GetButtonUp(name);
        }

        public static float GetAxis(string name)
        {
            return UnityEngine.Input.GetAxis(name);
        }
    }
}
