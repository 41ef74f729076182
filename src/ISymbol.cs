/*
 * Contract for a tracked symbol: its id, tracking state and pose matrix.
 */
using UnityEngine;
namespace Veldanix.Arcolib
{
	public interface ISymbol
	{
		uint id{ get; }

		TrackingState trackingState{ get; }

		Matrix4x4 transformMatrix{ get; }
	}
}
