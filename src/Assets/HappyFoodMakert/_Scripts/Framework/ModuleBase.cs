/*
 * Holds a module path string, empty by default; Start and Update do nothing.
 */
using UnityEngine;

public class ModuleBase : MonoBehaviour
{
	public string modulePath = string.Empty;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
