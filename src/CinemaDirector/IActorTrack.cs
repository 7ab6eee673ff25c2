/*
 * Contract that exposes one Transform as the track's actor.
 */
using UnityEngine;

namespace CinemaDirector
{
	public interface IActorTrack
	{
		Transform Actor { get; }
	}
}
