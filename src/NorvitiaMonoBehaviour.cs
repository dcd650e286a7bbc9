/*
 * Base behaviour that caches its Transform on first access and offers virtual hooks for game pause
 * and unpause.
 */
using UnityEngine;
using Norvitia;

public class NorvitiaMonoBehaviour : MonoBehaviour
{
	private Transform _trans;
	
	public Transform trans {
		get {
			return _trans == null ? _trans = transform : _trans;
		}
		set {
			_trans = value;
		}
	}

	// game pause messages
	public virtual void OnGamePaused()
	{}
	
	public virtual void OnGameUnpaused()
	{}
}
