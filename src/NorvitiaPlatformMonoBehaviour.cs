/*
 * Adds nothing to NorvitiaMonoBehaviour; its constructor just calls the base one.
 */
using UnityEngine;

public class NorvitiaPlatformMonobehaviour : NorvitiaMonoBehaviour
{
    public NorvitiaPlatformMonobehaviour() : base()
    {
    }
}
