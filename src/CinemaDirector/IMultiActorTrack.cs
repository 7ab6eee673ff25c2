/*
 * Contract that exposes a list of Transforms as the track's actors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
	public interface IMultiActorTrack
	{
		List<Transform> Actors { get; }
	}
}
