// Stand-in for the pathfinding library's AIPath, with no path search: while it can move and has a
// target, it walks its object straight toward the target at a fixed speed and stops short of it.
using UnityEngine;

public class AIPath : MonoBehaviour
{
    public bool canMove = true;
    public Transform target;
    public float maxSpeed = 2;
    public float endReachedDistance = 1;

    void Update()
    {
        if (canMove && target != null)
        {
            Vector3 way = target.position - transform.position;
            float step = System.MathF.Min(maxSpeed * Time.deltaTime, way.magnitude - endReachedDistance);
            if (step > 0)
            {
                transform.position += way.normalized * step;
            }
        }
    }
}
