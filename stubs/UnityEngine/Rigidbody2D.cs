// Stand-in for Unity 4's UnityEngine (not the real engine): Rigidbody2D (moved by the scripts, no simulation).
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        // Moves the body's object to the point at once; z is kept.
        public void MovePosition(Vector2 position)
        {
            Transform t = transform;
            Vector3 p = t.position;
            t.position = new Vector3(position.x, position.y, p.z);
        }
    }
}
