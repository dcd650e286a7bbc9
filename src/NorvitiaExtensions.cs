using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.Purchasing.Security;
using Norvitia;

public static class NorvitiaExtensions
{
    public static void SetX(this Transform transform, float x)
    {
        Transform t = transform;
        Vector3 pos = new Vector3(x, t.localPosition.y, t.localPosition.z);
        t.localPosition = pos;
    }
	
    public static void SetY(this Transform transform, float y)
    {
        Transform t = transform;
        Vector3 pos = new Vector3(t.localPosition.x, y, t.localPosition.z);
        t.localPosition = pos;
    }
	
    public static void SetZ(this Transform transform, float z)
    {
        Transform t = transform;
        Vector3 pos = new Vector3(t.localPosition.x, t.localPosition.y, z);
        t.localPosition = pos;
    }
}
