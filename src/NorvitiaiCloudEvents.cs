/*
 * Handlers for iCloud key-value store and identity events: two log the event name, and the
 * key-change handler does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using Norvitia;

public class NorvitiaiCloudEvents : MonoBehaviour
{
	void keyValueStoreDidChangeEvent( List<object> keys )
	{
	}

	void ubiquityIdentityDidChangeEvent()
	{
		Debug.Log("ubiquityIdentityDidChangeEvent");
	}
	
	void entitlementsMissingEvent()
	{
		Debug.Log("entitlementsMissingEvent");
	}
}
