/*
 * Steers the player's NavMeshAgent from input events and from scripted destinations such as
 * waypoints, an auto target, cinematic points and square destinations. setUpInput subscribes the
 * input handlers to one of three event sets: the tutorial controller, the square scene, or normal
 * play. Movement requests end in the private moveAgentTo overloads, which skip short moves, set
 * the nav mesh destination, show the destination marker and trigger the run state.
 * isMovingByManual records whether the last touch or square move started; stop clears it and ends
 * the running action. initialize must run before input is handled, and OnDisable unsubscribes the
 * handlers.
 */
using UnityEngine;

namespace Rs2
{
	[RequireComponent(typeof(UnityEngine.AI.NavMeshAgent))]
	public class PlayerMovement : CharacterMovement
	{
		private Player _player;
		private Transform _mainCamera;
		/// <summary>
		/// Holds the position of the waypoint that the last setWayPoint call replaced. Start seeds
		/// it with the player's own position.
		/// </summary>
		private Vector3 _prevWayPointPosition;
		private Transform _wayPoint;
		/// <summary>
		/// When set, this takes precedence over _wayPoint in moveAgentToDestination.
		/// </summary>
		private BaseEntity _autoTarget;

		/// <summary>
		/// True only after a touch, press or square NPC move got the agent going. stop, OnEnable
		/// and moveByCinematic clear it.
		/// </summary>
		public bool isMovingByManual { get; private set; }

		public Vector3 destinationOnSquare { get; private set; }

		public Vector3 destinationOnCinematic { get; private set; }

		public Transform currentWaypoint { get { return _wayPoint; } }

		protected override void Awake()
		{
			base.Awake();

			// This is null if the character is not a Player, and nearly every later method
			// dereferences _player.
			_player = _character as Player;
		}

		protected override void Start()
		{
			base.Start();
			_mainCamera = MonoSingleton<MainPlayCamera>.instance.cachedTransform;

			_prevWayPointPosition = _transform.position;
		}

		private void OnEnable()
		{
			_navMeshAgent.enabled = false;

			isMovingByManual = false;
		}

		private void OnDisable()
		{
			setUpInput(false);
		}

		public override void stop()
		{
			base.stop();

			// Only manual moves end the running action here; scripted moves leave the character's
			// state alone.
			if (isMovingByManual)
			{
				isMovingByManual = false;

				if (_player.currentState.isRunning())
					_player.stopAction();
			}
		}

		public override bool evade(Vector3 position)
		{
			if (_player.isLocalPlayer())
				MonoSingleton<DestinationMarker>.instance.hideMark();

			// This is read before base.evade, so it reflects the animation as it was before the
			// evade began.
			bool isComboAttacking = _character.cachedCharacterAnimation.isComboAttacking();

			if (!base.evade(position))
				return false;

			if (isComboAttacking)
				_character.cachedCharacterFx.stopCastingEffect();

			_player.cachedPlayerSkill.resetAutoSkillTime();

			return true;
		}

		public override Vector3 getPreviousWaypointPosition()
		{
			return _prevWayPointPosition;
		}

		protected override void moved()
		{
			base.moved();

			if (_player.supporterFormation.hasMember())
				_player.supporterFormation.leaderMoved();
		}

		/// <summary>
		/// Leaves direction untouched. It returns true while the player is running and the agent
		/// still moves; a running player whose agent has stopped is stopped here.
		/// </summary>
		protected override bool tryGetTargetDirection(ref Vector3 direction)
		{
			if (!_character.currentState.isRunning())
				return false;

			if (isAgentMoving())
				return true;
			else
			{
				stop();

				return false;
			}
		}

		private bool onTouchDelegate(Vector3 position)
		{
			// The touch is consumed only at evade step 1 of an ongoing evade, and only if the
			// evade starts.
			if (_character.currentState.isEvading() && evadeStep == 1 && evade(position))
			{
				if (MonoSingleton<PlayManager>.hasInstance())
					MonoSingleton<HudController>.instance.showEvadeMarker(position);

				return true;
			}

			return false;
		}

		private void onEvadeDelegate(Vector3 position)
		{
			bool _evade = true;

			// If an evade fails while already evading, no marker is shown. Otherwise, in play mode
			// the evade is queued, and the marker still appears for a failed or queued evade.
			if (!evade(position))
			{
				if (_player.currentState.isEvading())
					_evade = false;
				else if (MonoSingleton<PlayManager>.hasInstance())
					_player.abilityQueue.pushEvade(position);
			}

			if (_evade)
				MonoSingleton<HudController>.instance.showEvadeMarker(position);
		}

		private void onMoveByTouchDelegate(Transform target, Vector3 hitPosition)
		{
			// When a touch move is not allowed now, play mode queues it for later unless the
			// player is evading.
			if (!_character.currentState.canMoveByTouch())
			{
				if (MonoSingleton<PlayManager>.hasInstance()
					&& _character.currentState.canQueueMoveByTouch()
					&& !_character.currentState.isEvading())
				{
					_player.abilityQueue.pushMoveByTouch(target, hitPosition);
				}

				return;
			}

			bool comboAttacking = _character.cachedCharacterAnimation.isComboAttacking();

			BaseEntity entity = target.GetComponent<BaseEntity>();

			// Tapping yourself does nothing. In play mode, a living friendly entity is walked to
			// at its own position. A hostile one that the radar selects is approached through the
			// Transform overload. A dead entity, or one the radar fails to select, falls through
			// to a plain move. In the square scene, tapping a player is ignored.
			if (entity != null)
			{
				if (entity == _character)
					return;

				if (MonoSingleton<PlayManager>.hasInstance())
				{
					if (!entity.isDead())
					{
						if (!_character.isHostileTo(entity))
						{
							hitPosition = target.position;
						}
						else if (_player.radar.selectTarget(entity, false))
						{
							MonoSingleton<DestinationMarker>.instance.hideMark();

							bool successToMove = moveAgentTo(target);

							if (successToMove && comboAttacking)
								_character.cachedCharacterFx.stopCastingEffect();

							return;
						}
					}
				}
				else if (MonoSingleton<SquareManager>.hasInstance() && entity.isPlayer)
				{
					return;
				}
			}

			// The minimum squared distance is 1, so a tap within 1 unit of the player does not
			// move it.
			isMovingByManual = moveAgentTo(hitPosition, 1f);

			if (isMovingByManual)
			{
				if (comboAttacking)
					_character.cachedCharacterFx.stopCastingEffect();

				if (MonoSingleton<PlayManager>.hasInstance())
					_player.radar.resetTarget();

				_player.cachedPlayerSkill.resetAutoSkillTime();
			}
		}

		private void onMoveByPressDelegate(Vector3 hitPosition)
		{
			// A press is rejected unless a navigable point lies within a 1-unit radius for the
			// agent's area mask.
			if (!Position.isNavigatablePosition(hitPosition, 1f, navMeshAgent.areaMask))
				return;

			destinationOnSquare = hitPosition;

			isMovingByManual = false;

			moveAgentToDestinationOnSquare();
		}

		private void onMoveToSquareNpcDelegate(Transform target, Vector3 hitPosition)
		{
			if (!MonoSingleton<SquareManager>.hasInstance())
				return;

			if (_character.currentState.canMoveByTouch())
			{
				destinationOnSquare = hitPosition;

				isMovingByManual = false;

				moveAgentToDestinationOnSquare();
			}
			else if (MonoSingleton<PlayManager>.hasInstance()
				&& _character.currentState.canQueueMoveByTouch()
				&& !_character.currentState.isEvading())
			{
				_player.abilityQueue.pushMoveByTouch(target, hitPosition);
			}
		}

		public void initialize()
		{
			setUpInput(true);

			setDefaultSpeed();
		}

		public void setWayPoint(Transform t)
		{
			if (_wayPoint != null)
				_prevWayPointPosition = _wayPoint.position;

			_wayPoint = t;

			if (_player.isLocalPlayer())
				MonoSingleton<TargetIndicator>.instance.showSignpost(_wayPoint);
		}

		public void setAutoTarget(BaseEntity target)
		{
			_autoTarget = target;
		}

		public void moveAgentToDestination()
		{
			if (!_character.canMove())
				return;

			Vector3 destination;
			float dist;

			// Stops at twice the target's radius, for example radius 0.5 gives 1, squared to 1 for
			// moveAgentTo. Waypoints use the agent's stopping distance. Neither path shows the
			// touch marker.
			if (_autoTarget != null)
			{
				destination = _autoTarget.cachedTransform.position;
				dist = _autoTarget.getRadius() * 2f;
			}
			else if (_wayPoint != null)
			{
				destination = _wayPoint.position;
				dist = _navMeshAgent.stoppingDistance;
			}
			else
				return;

			_player.cachedPlayerSkill.resetAutoSkillTime();

			moveAgentTo(destination, dist * dist, false);
		}

		/// <summary>
		/// Move to current target (Found by Radar)
		/// </summary>
		public bool moveAgentToCurrentTarget()
		{
			// This expects the radar to hold a current target.
			return moveAgentTo(_player.radar.currentTarget.cachedTransform);
		}

		public bool moveAgentToDestinationOnSquare()
		{
			if (!_character.canMove())
				return false;

			isMovingByManual = moveAgentTo(destinationOnSquare, 1f);

			return isMovingByManual;
		}

		public bool moveAgentToCinematic()
		{
			if (!_character.canMove())
				return false;

			bool bMove = moveAgentTo(destinationOnCinematic, 1f);

			MonoSingleton<DestinationMarker>.instance.hideMark();

			return bMove;
		}

		public void moveAgentTo(Vector3 position)
		{
			// 0.1 is a squared distance, so moves shorter than about 0.316 units are skipped.
			moveAgentTo(position, 0.1f, false);
		}

		public void moveByTouch(Transform target, Vector3 hitPosition)
		{
			onMoveByTouchDelegate(target, hitPosition);
		}

		public void moveByCinematic(Vector3 destination)
		{
			destinationOnCinematic = destination;

			isMovingByManual = false;

			moveAgentToCinematic();
		}

		public void transformActivated()
		{
			setTransformSpeed();
		}

		public void transformDeactivated()
		{
			setDefaultSpeed();
		}

		/// <summary>
		/// Removal runs through the same branch conditions as setup, so unsubscribing only matches
		/// if the tutorial category and square state are unchanged since subscribing. Fresh
		/// delegate instances still remove the handlers, because delegates compare by target and
		/// method.
		/// </summary>
		private void setUpInput(bool setup)
		{
			if (!MonoSingleton<InputManager>.hasInstance())
				return;

			if (!_player.isLocalPlayer())
				return;

			InputManager instance = MonoSingleton<InputManager>.instance;

			if (MonoSingleton<TutorialManager>.hasInstance()
				&& MonoSingleton<TutorialController>.hasInstance()
				&& MonoSingleton<TutorialManager>.instance.currCategory == Rs2.Protocol.TutorialCategory.Basic)
			{
				TutorialController controller = MonoSingleton<TutorialController>.instance;

				if (setup)
				{
					controller.eventTouch += new TutorialController.TouchDelegate(onTouchDelegate);
					controller.eventEvade += new TutorialController.EvadeDelegate(onEvadeDelegate);
					controller.eventMoveByTouch += new TutorialController.MoveByTouchDelegate(onMoveByTouchDelegate);
				}
				else
				{
					controller.eventTouch -= new TutorialController.TouchDelegate(onTouchDelegate);
					controller.eventEvade -= new TutorialController.EvadeDelegate(onEvadeDelegate);
					controller.eventMoveByTouch -= new TutorialController.MoveByTouchDelegate(onMoveByTouchDelegate);
				}
			}
			else if (setup)
			{
				if (MonoSingleton<SquareManager>.hasInstance())
				{
					instance.eventMoveToSquareNpc += new InputManager.MoveToSquareNpc(onMoveToSquareNpcDelegate);
					MonoSingleton<SquareManager>.instance.eventMoveToSquareNpc += new SquareManager.MoveToSquareNpc(onMoveToSquareNpcDelegate);
					instance.eventMoveByPress += new InputManager.MoveByPressDelegate(onMoveByPressDelegate);
				}
				else
				{
					instance.eventTouch += new InputManager.TouchDelegate(onTouchDelegate);
					instance.eventEvade += new InputManager.EvadeDelegate(onEvadeDelegate);
					instance.eventMoveByTouch += new InputManager.MoveByTouchDelegate(onMoveByTouchDelegate);
				}
			}
			else
			{
				if (MonoSingleton<SquareManager>.hasInstance())
				{
					instance.eventMoveToSquareNpc -= new InputManager.MoveToSquareNpc(onMoveToSquareNpcDelegate);
					MonoSingleton<SquareManager>.instance.eventMoveToSquareNpc -= new SquareManager.MoveToSquareNpc(onMoveToSquareNpcDelegate);
					instance.eventMoveByPress -= new InputManager.MoveByPressDelegate(onMoveByPressDelegate);
				}
				else
				{
					instance.eventTouch -= new InputManager.TouchDelegate(onTouchDelegate);
					instance.eventMoveByTouch -= new InputManager.MoveByTouchDelegate(onMoveByTouchDelegate);
					instance.eventEvade -= new InputManager.EvadeDelegate(onEvadeDelegate);
				}
			}
		}

		private void setDefaultSpeed()
		{
			MoveSpeed moveSpeed = _player.playerTemplate.moveSpeed;

			setSpeed(moveSpeed.speed, moveSpeed.rate);
			stop();
		}

		private void setTransformSpeed()
		{
			MoveSpeed moveSpeed = _player.playerTemplate.transformMoveSpeed;

			setSpeed(moveSpeed.speed, moveSpeed.rate);
			stop();
		}

		private bool moveAgentTo(Transform target)
		{
			float range = 2f;

			// The XZ vector points from the player toward the target.
			Vector3 direction = Vector.getHeadingXZ(target, _transform);

			float dist = direction.magnitude;

			// No move happens within 2 units. Otherwise the agent stops 1.8 units short: a target
			// 10 units away gives a destination 8.2 units along the heading.
			if (dist <= range)
				return false;

			range *= 0.9f;

			direction /= dist;

			Vector3 destination = _transform.position + direction * (dist - range);

			if (MonoSingleton<SceneManager>.instance.isGuildTotalWar)
				destination = _player.navigatablePosition(destination, 15f);

			// minDistanceSq 0 means any nonzero distance moves, and isMoveByTouch true shows the
			// marker.
			return moveAgentTo(destination, 0f, true);
		}

		private bool moveAgentTo(Vector3 position, float minDistanceSq, bool isMoveByTouch = true)
		{
			// The check compares squared XZ distances, so height differences are ignored.
			float dist = Vector.getSqrDistanceXZ(_transform.position, position);

			if (dist <= minDistanceSq)
				return false;

			if (!setNavMeshDestination(position, runSpeed))
			{
				// A failed touch move shows the marker in its failed form at the requested point.
				if (isMoveByTouch)
					MonoSingleton<DestinationMarker>.instance.showMark(position, false);

				return false;
			}

			if (isMoveByTouch)
			{
				// The agent's stored destination can differ from the requested point, so the
				// distance is checked again against that stored destination before the marker is
				// shown.
				position = _navMeshAgent.destination;

				dist = Vector.getSqrDistanceXZ(_transform.position, position);

				if (dist <= minDistanceSq)
					return false;

				MonoSingleton<DestinationMarker>.instance.showMark(position, true);
			}

			// The run trigger fires only when not already moving, so chained moves do not restart
			// the run state.
			if (!_character.currentState.isMoving())
			{
				_character.trigger(CharacterTriggerId.run);
			}

			return true;
		}

		/// <summary>
		/// Always returns false and never writes either speed.
		/// </summary>
		private bool getSpeeds(ref float hSpeed, ref float vSpeed) { return false; }
	}
}
