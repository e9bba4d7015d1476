// Stand-in for Unity 4's UnityEngine (not the real engine): Camera, orthographic only, for screen/world conversion.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private bool _orthographic = true;
        private float _orthographicSize = 5f;

        // The first live, enabled Camera of an object active in the hierarchy.
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindLiveObjects(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public bool orthographic
        {
            get { return _orthographic; }
            set { _orthographic = value; }
        }

        // Half the visible world height.
        public float orthographicSize
        {
            get { return _orthographicSize; }
            set { _orthographicSize = value; }
        }

        // world = camera position + ((screen - half screen) / (Screen.height / 2)) * orthographicSize;
        // z = camera z + screen z (the distance in front of the camera).
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float unitsPerPixel = _orthographicSize / (Screen.height / 2f);
            float x = cam.x + (position.x - Screen.width / 2f) * unitsPerPixel;
            float y = cam.y + (position.y - Screen.height / 2f) * unitsPerPixel;
            return new Vector3(x, y, cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float pixelsPerUnit = (Screen.height / 2f) / _orthographicSize;
            float x = Screen.width / 2f + (position.x - cam.x) * pixelsPerUnit;
            float y = Screen.height / 2f + (position.y - cam.y) * pixelsPerUnit;
            return new Vector3(x, y, position.z - cam.z);
        }
    }
}
