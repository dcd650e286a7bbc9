/*
 * Transform extension methods that replace one component of localPosition and keep the other two,
 * so callers need not rebuild the Vector3; values are parent-relative, not world positions.
 */
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.Purchasing.Security;
using Norvitia;

public static class NorvitiaExtensions
{
    public static void SetX(this Transform transform, float x)
    {
        transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
    }
	
    public static void SetY(this Transform transform, float y)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
    }
	
    public static void SetZ(this Transform transform, float z)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
    }
}
