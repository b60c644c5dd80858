// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): the touch start, down and up events, raised
// each frame from Input's mouse button 0 by the EasyTouch component in the scene.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        // The touch point in screen pixels.
        public Vector2 position;

        // The stand-in never sees the touch land on UI.
        public bool isOverGui;

        public bool IsOverUIElement()
        {
            return false;
        }
    }

    public class EasyTouch : MonoBehaviour
    {
        public delegate void TouchHandler(Gesture gesture);

        private static TouchHandler s_TouchStart;
        private static TouchHandler s_TouchDown;
        private static TouchHandler s_TouchUp;
        private static EasyTouch s_Instance;
        private static int s_LastFrame = -1;

        // Raised on the frame the touch begins.
        public static event TouchHandler On_TouchStart
        {
            add { EnsureInstance(); s_TouchStart += value; }
            remove { s_TouchStart -= value; }
        }

        // Raised on each later frame while the touch is held.
        public static event TouchHandler On_TouchDown
        {
            add { EnsureInstance(); s_TouchDown += value; }
            remove { s_TouchDown -= value; }
        }

        // Raised on the frame the touch ends.
        public static event TouchHandler On_TouchUp
        {
            add { EnsureInstance(); s_TouchUp += value; }
            remove { s_TouchUp -= value; }
        }

        // The scene normally holds one; a hidden one is made if a handler comes first.
        private static void EnsureInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new GameObject("[EasyTouch]").AddComponent<EasyTouch>();
            }
        }

        private void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this;
            }
        }

        private void Update()
        {
            // With more than one EasyTouch about, only the first to update in a frame raises events.
            if (s_LastFrame == Time.frameCount)
            {
                return;
            }
            s_LastFrame = Time.frameCount;

            Vector3 mouse = Input.mousePosition;
            bool began = Input.GetMouseButtonDown(0);
            if (began)
            {
                Raise(s_TouchStart, mouse);
            }
            else if (Input.GetMouseButton(0))
            {
                Raise(s_TouchDown, mouse);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Raise(s_TouchUp, mouse);
            }
        }

        private static void Raise(TouchHandler handler, Vector3 mouse)
        {
            if (handler != null)
            {
                Gesture gesture = new Gesture();
                gesture.position = new Vector2(mouse.x, mouse.y);
                handler(gesture);
            }
        }
    }
}
