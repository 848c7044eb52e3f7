/*
 * Finds the owning UnicornBirthdayCake among the parents on both Start and OnEnable, before the
 * base runs, so step code can rely on gameInstance.
 */
using UnityEngine;

namespace UnicornBirthdayCake
{
	public class StepBaseUnicornBirthdayCake : StepBase
	{
		public UnicornBirthdayCake gameInstance;

		// Use this for initialization
		protected void Init ()
		{
			gameInstance = GetComponentInParent<UnicornBirthdayCake> ();
		}

		protected override void Start ()
		{
			Init ();
			base.Start ();
		}

		protected override void OnEnable ()
		{
			Init ();
			base.OnEnable ();
		}

	}

}
