/*
 * An ammeter variant that reads in milliamps, scaling the wire current by 1000 on a ±60 scale.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Items.Electricity
{
	public class MilliAmmeter : Ammeter
	{
		public override void Initialize()
		{
			base.Initialize();
			Min = -60f;
			Max = 60f;
			Factor = 1000;
		}

		protected override float GetCurrent()
		{
			return (float)AmmeterWire.getCurrent() * Factor;
		}
	}
}
