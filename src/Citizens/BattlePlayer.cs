/*
 * Turns a player's mouse input during battle into unit selection, formation previews and orders
 * for their flags. Update follows the right mouse button through three stages. On press,
 * HoldFormationButton takes one pooled marker per selected flag and splits the markers into up to
 * three lines by ChosenFormation. While dragging, SetLine spreads the markers along the drag. On
 * release, SetCenteredLine is used if there was no drag, then EndHoldFormationButton gives the
 * orders and returns the markers to the pool. The current selection is held in ActiveFlags.
 * Callbacks are hooked in Start and unhooked in OnDestroy, and a repeating 0.1 s timer counts down
 * player-level modifiers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Troops;
using SoltaVex.Citizens.UI;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Cultures;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Managers.VisualEffectsManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Battlefield.Units;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
	public class BattlePlayer : MonoBehaviour
	{
		/// <summary>
		/// When false, Update returns before reading any right-button input, so no formations or
		/// orders are made.
		/// </summary>
		public bool ControlOn = true;
		public Civilisation OwnerCivilisation;
		/// <summary>
		/// Non-permanent modifiers here lose 0.1 of Duration on each CooldownStatusEffects tick and
		/// are removed once it reaches zero.
		/// </summary>
		public List<UnitAbilityModifier> AbilityModifiersOnNewFlags = new List<UnitAbilityModifier>();
		public SpawnArea SpawnArea;
		/// <summary>
		/// All flags this player owns, alive or dead; ActiveFlags below holds only the current
		/// selection.
		/// </summary>
		public HashSet<Flag> OwnedFlags = new HashSet<Flag>();
		public SerializedDictionary<int, Flag> ActiveFlags = new SerializedDictionary<int, Flag>();
		/// <summary>
		/// Radius of the OverlapSphere around the clicked point that MoveFormationUnits searches
		/// for an enemy flag to attack.
		/// </summary>
		public float TouchSensitivity = 4f;
		/// <summary>
		/// Toggled by the UI callback and set back to false after the next attack or move order,
		/// and by deselectAll.
		/// </summary>
		public bool MoveAndAttack;
		public Formation ChosenFormation;

		public List<SelectionTarget> selection_Line1 = new List<SelectionTarget>();
		public List<SelectionTarget> selection_Line2 = new List<SelectionTarget>();
		public List<SelectionTarget> selection_Line3 = new List<SelectionTarget>();

		private FactoryType selectionFactory;

		public int LivingFlags => OwnedFlags.Count(n => n != null && n.IsAlive);

		private Camera _mainCamera;

		public AiPlayer Ai;

		/// <summary>
		/// Set on right press so that Update keeps tracking the drag even when the pointer then
		/// moves over UI; cleared on release and in CancelFormation.
		/// </summary>
		private bool _firstFrame;
		private Vector3 formation_StartPosition;
		private Vector3 formation_EndPosition;
		private float timePressed;

		/// <summary>
		/// Waits 2 seconds, then spawns a flag for the unit at the spawn area's position, spawns
		/// its units and raises the recruited callback.
		/// </summary>
		public void CreateFreeUnit(UnitObject unit)
		{
			StartCoroutine(GetFreeUnit(unit));
		}

		private IEnumerator GetFreeUnit(UnitObject unit)
		{
			yield return new WaitForSeconds(2f);
			var flag = SpawnArea.SpawnFlag(unit, SpawnArea.transform.position, false, false);
			flag.SpawnUnit(50);
			ActionsManager.instance.Units.CallOnUnitRecruitedCallback(flag);
		}

		/// <summary>
		/// Starts false, so Update gives no orders until a flag has been selected; each selection
		/// sets it false again and ResetOrder restores it 0.2 s later.
		/// </summary>
		private bool _canOrder;

		[SerializeField] private float _moveOffset = 5f;

		private void Start()
		{
			// Falls back to Camera.main only when no camera was assigned.
			if(!_mainCamera || _mainCamera == null)
				_mainCamera = Camera.main;
			selectionFactory = ObjectFactory.Instance.GetFactory("SelectionCube");
			ActionsManager.instance.Ui.OnClickUnitMoveAndAttackCallback += SetMoveAndAttack;
			ActionsManager.instance.Buildings.OnBuildingClickedCallback += BuildingClicked;
			ActionsManager.instance.Units.OnSelectUnitsOfTypeCallback += SelectUnitsOfType;
			// Invoked by name every 0.1 s, which matches the 0.1 decrement in
			// CooldownStatusEffects; renaming the method silently stops the timer.
			InvokeRepeating("CooldownStatusEffects", 0.1f, 0.1f);
		}

		private void OnDestroy()
		{
			ActionsManager.instance.Ui.OnClickUnitMoveAndAttackCallback -= SetMoveAndAttack;
			ActionsManager.instance.Buildings.OnBuildingClickedCallback -= BuildingClicked;
			ActionsManager.instance.Units.OnSelectUnitsOfTypeCallback -= SelectUnitsOfType;
			CancelInvoke("CooldownStatusEffects");
		}

		/// <summary>
		/// A double click on a soldier or a unit bar adds every living flag of that unit type to the
		/// player's selection.
		/// </summary>
		private void SelectUnitsOfType(UnitObject unit)
		{
			// AI players never take selection from this callback.
			if (OwnerCivilisation.IsAi)
				return;
			// Snapshots the matching flags with ToList before addSelected changes their IsSelected
			// state; only living, unselected flags whose Original is this UnitObject are added.
			foreach (var flag in OwnedFlags.Where(n => n.IsAlive && !n.IsSelected && n.UnitStats.Original == unit).ToList())
				addSelected(flag);
		}

		/// <summary>
		/// Clicking a building drops the selection, unless the pointer is over UI or global
		/// targeting is active (see deselectAll).
		/// </summary>
		private void BuildingClicked(Building building)
		{
			deselectAll(true);
		}
		
		private void Update()
		{
			if (ActiveFlags.Count == 0 || !_canOrder)
				return;
			if (!ControlOn)
				return;
			
			Ray ray = _mainCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			// Excludes layer 28 and the "Ignore Raycast" layer; MoveFormationUnits uses the same
			// mask.
			int layerMask = ~(1 << 28 | LayerMask.GetMask("Ignore Raycast"));
			// Input is ignored when the ray hits nothing, or when the pointer is over UI and no
			// right press has started on the battlefield.
			if (!Physics.Raycast(ray, out hit, 99999, layerMask) ||
			    RaycastManager.PointerOverGameObject && !_firstFrame)
				return;

			if (Input.GetMouseButtonDown(1))
			{
				formation_StartPosition = hit.point;
				// The end starts equal to the start and keeps the start's height, so an unmoved
				// click can be told from a drag on release.
				formation_EndPosition = new Vector3(hit.point.x, formation_StartPosition.y, hit.point.z);
				HoldFormationButton();
				timePressed = 0;
				_firstFrame = true;
			}
			else if (Input.GetMouseButton(1))
			{
				timePressed += Time.deltaTime;
				// Holds shorter than 0.1 s leave the end point unchanged, so a quick click still
				// counts as unmoved and gets a centred line.
				if (timePressed < 0.1f)
				{
					return;
				}

				formation_EndPosition = new Vector3(hit.point.x, formation_StartPosition.y, hit.point.z);
				if (formation_StartPosition != formation_EndPosition)
					SetLine();
			}
			else if (Input.GetMouseButtonUp(1))
			{
				// On release an unmoved click lays the markers out centred on the click;
				// EndHoldFormationButton then gives the orders and frees the markers.
				if (formation_StartPosition == formation_EndPosition)
					SetCenteredLine();
				_firstFrame = false;
				EndHoldFormationButton();
			}
		}

		public void SelectActiveFlag(Flag flag)
		{
			// AI players and pets get no selection feedback.
			if (OwnerCivilisation.IsAi || flag.UnitStats.IsPet)
				return;

			ActionsManager.instance.Units.CallFlagSelected(flag);
			if (flag.UnitStats.Original.UnitSelectionSounds.Count > 0)
			{
				SoundManager.Instance.PlayVoiceLine(flag.UnitStats.Original.UnitSelectionSounds.GetRandomElement(),
					false);
			}
			else
			{
				SoundManager.Instance.RandomSoundEffect(SoundLibrary.Instance.UnitSelectionSounds);
			}

			flag.ShowUnitSelection(true);
			flag.IsSelected = true;
			_canOrder = false;
			if (flag.SelectionRing != null)
				flag.SelectionRing.SetActive(true);
			flag.UpdateOrderFlag();
			// Invoked by name; see _canOrder.
			Invoke("ResetOrder", 0.2f);
		}

		private void ResetOrder()
		{
			_canOrder = true;
		}

		public void SetMoveAndAttack(BattlePlayer player)
		{
			// The UI callback is raised for every BattlePlayer, and only the player passed in
			// toggles its mode.
			if (player != this)
				return;
			MoveAndAttack = !MoveAndAttack;
		}

		/// <summary>
		/// Sends the remove call for each selected flag that is in a garrison and can garrison.
		/// </summary>
		private void RemoveFlagsFromGarrison()
		{
			foreach (var flag in ActiveFlags.Where(flag =>
				         flag.Value.Garrison != null && flag.Value.UnitStats.CanGarrison))
			{
				ActionsManager.instance.Units.CallRemoveFromGarrison(flag.Value, false);
			}
		}

		private void SetLine()
		{
			float distance = Vector3.Distance(formation_StartPosition, formation_EndPosition);
			int maxUnits = Math.Max(selection_Line1.Count, selection_Line2.Count);
			if (distance / (maxUnits - 1) < 5f)
				distance = (maxUnits - 1) * 5;

			Vector3 direction = (formation_EndPosition - formation_StartPosition).normalized;

			SetUnitsInLine(selection_Line1, maxUnits, direction, distance, 0);
			SetUnitsInLine(selection_Line2, maxUnits, direction, distance, 1);
			SetUnitsInLine(selection_Line3, maxUnits, direction, distance, 2);
		}

		/// <summary>
		/// A full line spans the distance with spacing distance/(n-1). A shorter line uses
		/// distance/n shifted by half a space, so its markers fall between the full line's.
		/// Example: distance 15 and maxUnits 4 give a full line at 0, 5, 10, 15; a 2-marker line
		/// has spacing 7.5 and sits at 3.75 and 11.25. A lone marker in a one-wide formation stays
		/// on the start point.
		/// </summary>
		private void SetUnitsInLine(List<SelectionTarget> units, int maxUnits, Vector3 direction, float distance, int line)
		{
			if (units.Count == 0)
				return;

			float offset;
			float spaceSize;
			if (units.Count != maxUnits)
			{
				spaceSize = distance / units.Count;
				offset = 0.5f;
			}
			else
			{
				spaceSize = distance / (units.Count - 1);
				offset = 0;
			}

			for (int i = 0; i < units.Count; i++)
			{
				var position = (units.Count == 1 && maxUnits == 1)
					? formation_StartPosition
					: formation_StartPosition + direction * (i + offset) * spaceSize;
				position.y = formation_StartPosition.y;

				var moveDirection = Vector3.Cross(direction, Vector3.up);
				position += moveDirection.normalized * (line * 5f);

				units[i].Transform.position = position;
				units[i].Transform.localRotation = Quaternion.LookRotation(direction);
			}
		}
		
		/// <summary>
		/// Skipped while paused. The first pass counts timers down; the second pass works on a copy
		/// so that expired modifiers can be removed from the list during the loop, each raising the
		/// removal callback.
		/// </summary>
		public void CooldownStatusEffects()
		{
			if (GameStateManager.Instance.Paused)
				return;
			
			foreach (var mod in AbilityModifiersOnNewFlags)
				if (!mod.IsPermanent && mod.Duration > 0)
					mod.Duration -= 0.1f;
			
			foreach (var mod in AbilityModifiersOnNewFlags.ToList())
				if (!mod.IsPermanent && mod.Duration <= 0)
				{
					AbilityModifiersOnNewFlags.Remove(mod);
					ActionsManager.instance.Game.CallOnPlayerModifiedRemoved(mod, this);
				}
		}

		private void SetCenteredLine()
		{
			// Needs at least one selected flag, because it reads the first flag's position to find
			// the facing from the click point.
			var direction = (ActiveFlags.FirstOrDefault().Value.transform.position - formation_StartPosition).normalized;
			// Swapping x and z with a sign flip turns the horizontal part of that facing 90
			// degrees, so the line runs across the approach direction.
			var lineDirection = new Vector3(direction.z, direction.y, -direction.x).normalized;

			SetUnitsInCenteredLine(selection_Line1, lineDirection, 0);
			SetUnitsInCenteredLine(selection_Line2, lineDirection, 1);
			SetUnitsInCenteredLine(selection_Line3, lineDirection, 2);
		}

		/// <summary>
		/// Spreads markers outward from the centre, alternating sides at 5-unit steps: i = 0, 1, 2,
		/// 3, 4 give offsets 0, -5, +5, -10, +10. Each line is then shifted 5 units per line index
		/// to the side.
		/// </summary>
		private void SetUnitsInCenteredLine(List<SelectionTarget> units, Vector3 direction, int line)
		{
			if (units.Count == 0)
				return;

			float distanceFromCenter;
			float spaceSize = 5f;
			
			int index = 0;
			for (int i = 0; i < units.Count; i++)
			{
				if (i % 2 == 0)
				{
					distanceFromCenter = index * spaceSize;
					index++;
				}
				else
				{
					distanceFromCenter = index * -spaceSize;
				}

				var position = formation_StartPosition +
				               direction * distanceFromCenter;
				position.y = formation_StartPosition.y;

				var moveDirection = Vector3.Cross(direction, Vector3.up);
				position += moveDirection.normalized * (line * 5f);

				units[i].Transform.position = position;
				units[i].Transform.localRotation = Quaternion.LookRotation(direction);
			}
		}

		/// <summary>
		/// Builds a centred formation at the last right-click point and orders the flags into it at
		/// once, without waiting for mouse input.
		/// </summary>
		public void UpdateFormation()
		{
			HoldFormationButton();
			SetCenteredLine();
			EndHoldFormationButton();
		}
		
		/// <summary>
		/// Frees the markers without ordering any flag.
		/// </summary>
		private void CancelFormation()
		{
			_firstFrame = false;
			timePressed = 0f;
			EndHoldFormationButton(false);
		}

		/// <summary>
		/// The orders must be given before the markers go back to the pool, because
		/// MoveFormationUnits reads their positions and the lists are then cleared.
		/// </summary>
		private void EndHoldFormationButton(bool moveUnits = true)
		{
			if(moveUnits)
			{
				List<SelectionTarget> pos = new List<SelectionTarget>();
				pos = selection_Line1.Concat(selection_Line2).Concat(selection_Line3).ToList();
			MoveFormationUnits(pos);
			}

			ReturnFactoryObjects(selection_Line1);
			ReturnFactoryObjects(selection_Line2);
			ReturnFactoryObjects(selection_Line3);
		}

		/// <summary>
		/// Hands each marker's GameObject back to the SelectionCube factory and clears the list.
		/// </summary>
		private void ReturnFactoryObjects(List<SelectionTarget> selections)
		{
			foreach (var unit in selections)
			{
				selectionFactory.ReturnObject(unit.Transform.gameObject);
			}

			selections.Clear();
		}

		private void HoldFormationButton()
		{
			List<SelectionTarget> pos = new List<SelectionTarget>();
			foreach (var flag in ActiveFlags)
			{
				pos.Add(new SelectionTarget
				{
					Free = true, 
					Transform = selectionFactory.GetFreeObject(false).GetComponent<Transform>(), 
					CombatType = flag.Value.UnitStats.CombatType
				});
			}

			switch (ChosenFormation)
			{
				case Formation.Single:
					selection_Line1 = pos;
					
					return;
				case Formation.DoubleLine:
					// Alternates markers by index: with 5 markers, indices 0, 2 and 4 go to the
					// front and 1 and 3 behind.
					for (int i = 0; i < pos.Count; i++)
					{
						if (i % 2 == 0)
							selection_Line1.Add(pos[i]);
						else
							selection_Line2.Add(pos[i]);
					}

					return;
				case Formation.TripleLine:
					for (int i = 0; i < pos.Count; i++)
					{
						if (i % 3 == 0)
							selection_Line1.Add(pos[i]);
						else if (i % 3 == 1)
							selection_Line2.Add(pos[i]);
						else
							selection_Line3.Add(pos[i]);
					}

					return;
				case Formation.FrontMissile:
					// Missile markers go in front and every other combat type goes into the second
					// line; FrontMelee mirrors this for melee.
					foreach (var unit in pos)
					{
						if (unit.CombatType == CombatType.Missile)
						{
							selection_Line1.Add(unit);
						}
						else
						{
							selection_Line2.Add(unit);
						}
					}
					break;
				case Formation.FrontMelee:
					foreach (var unit in pos)
					{
						if (unit.CombatType == CombatType.Melee)
						{
							selection_Line1.Add(unit);
						}
						else
						{
							selection_Line2.Add(unit);
						}
					}
					break;
				default:
					selection_Line1 = pos;
					break;
			}
		}

		/// <summary>
		/// Raycasts again from the current mouse position and chooses one order by priority: a
		/// clicked garrisonable, then free garrison slots of a clicked building, then the nearest
		/// living AI-owned flag in range, and otherwise a move onto the formation markers.
		/// </summary>
		private void MoveFormationUnits(List<SelectionTarget> positions)
		{
			Ray ray = _mainCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			int layerMask = ~(1 << 28 | LayerMask.GetMask("Ignore Raycast"));
			if (Physics.Raycast(ray, out hit, 99999, layerMask))
			{
				foreach (var flagSelect in ActiveFlags)
				{
					if (flagSelect.Value != null)
						flagSelect.Value.CustomAttackTarget = null;
				}
				Garrisonable garrisonable = hit.collider.GetComponent<Garrisonable>();
				if (garrisonable != null)
				{
					// Every selected flag leaves its current garrison first, and then each one
					// that can garrison is sent to the clicked slot.
					RemoveFlagsFromGarrison();
					foreach (var flag in ActiveFlags.Where(flag =>
						         flag.Value.Garrison == null && flag.Value.UnitStats.CanGarrison))
					{
						flag.Value.CustomAttackTarget = null;
						flag.Value.ObjectTarget = null;
						ActionsManager.instance.Units.CallGarrisonableClicked(garrisonable, flag.Value);
					}

					return;
				}

				var building = hit.collider.GetComponent<Building>();
				if (building != null && building.Garrisonables.Count > 0)
				{
					var foundFreeGarrison = false;
					// For each active, unoccupied slot, sends the first selected flag that is not
					// in a garrison, can garrison and does not have the order "GoToGarrison".
					foreach (var garris in building.Garrisonables.Where(n => n.isActiveAndEnabled && n.Occupier == null))
					{
						RemoveFlagsFromGarrison();
						foundFreeGarrison = true;
						var sendFlag = ActiveFlags.FirstOrDefault(n =>
							n.Value.Garrison == null && n.Value.UnitStats.CanGarrison &&
							n.Value.CurrentOrder != "GoToGarrison");
						if (sendFlag.Value != null)
							ActionsManager.instance.Units.CallGarrisonableClicked(garris, sendFlag.Value);
					}

					// A building with no free slot falls through to the attack and move checks.
					if (foundFreeGarrison)
						return;
				}

				var layerMaskAll = LayerMask.GetMask("Agent") | LayerMask.GetMask("Default");
				
				// Nearest colliders first; a soldier's collider resolves to its parent flag, so
				// clicking any living soldier targets the whole enemy flag.
				var objects = Physics.OverlapSphere(hit.point, TouchSensitivity, layerMaskAll).ToList()
					.OrderBy(x => Vector3.Distance(hit.point, x.transform.position));
				foreach (var coll in objects)
				{
					if (coll == null)
						continue;
					var subUnit = coll.GetComponent<SubUnit>();
					var flag = coll.GetComponent<Flag>();
					if (subUnit != null && !subUnit.Dead && flag == null)
						flag = subUnit.ParentFlag;
				 
					// Only flags whose owner's civilisation is AI count as enemies here.
					if (flag != null && flag.OwnerPlayer.OwnerCivilisation.IsAi && flag.IsAlive)
					{
						// Copied to a local variable because the field is reset inside the loop
						// after the first flag, yet every selected flag must get the same mode.
						var moveAndAttack = MoveAndAttack;
						foreach (var flagSelect in ActiveFlags)
						{
							flagSelect.Value.Stop();
							flagSelect.Value.SetRangeStoppingDistance();
							flagSelect.Value.CustomAttackTarget = flag;
							flagSelect.Value.CurrentOrder = "AttackEnemy";
							if (moveAndAttack)
							{
								flagSelect.Value.CurrentOrder = "MoveAndAttack";
								flagSelect.Value.SavedTarget = flag.transform.position;
								MoveAndAttack = false;
								if (CursorManager.instance != null)
									CursorManager.instance.SetNormalCursor();
							}
							else
							{
								flagSelect.Value.Target = flag.transform.position;
								flagSelect.Value.ObjectTarget = flag.gameObject;
							}

							flagSelect.Value.UpdateOrderFlag();
							ActionsManager.instance.Units.CallOnUnitOrderGivenCallback(flagSelect.Value);
						}
						if (ActiveFlags.Count > 0)
							SoundManager.Instance.RandomSoundEffect(SoundLibrary.Instance.UnitAttackSounds);
						var voiceFlag = ActiveFlags.FirstOrDefault(n =>
							n.Value != null && n.Value.UnitStats.Original.UnitVoiceAttack.Count > 0);
						if (voiceFlag.Value != null)
							SoundManager.Instance.PlayVoiceLine(
								voiceFlag.Value.UnitStats.Original.UnitVoiceAttack.GetRandomElement(), false);
						Instantiate(VisualEffectsManager.Instance.Lib.AttackEffect, flag.CachedTransform.position,
							Quaternion.identity);

						return;
					}
				}

				RemoveFlagsFromGarrison();
				foreach (var flagSelect in ActiveFlags.Where(flagSelect => flagSelect.Value != null))
				{
					// Flags already within 1 unit of the clicked point get no new order.
					if (Vector3.Distance(flagSelect.Value.CachedTransform.position, hit.point) > 1)
					{
						flagSelect.Value.CurrentOrder = "MoveToPosition";
						if (MoveAndAttack)
						{
							flagSelect.Value.CurrentOrder = "MoveAndAttack";
							// In move-and-attack mode a flag first takes its nearest free marker
							// of its combat type as SavedTarget, then the next nearest as Target;
							// each marker taken is removed from the list so that no two flags
							// share one.
							var closest = GetClosestTarget(flagSelect.Value, positions);
							if (closest != null)
							{
								flagSelect.Value.SavedTarget = closest.Transform.position;
								closest.Free = false;
								positions.Remove(closest);
							}
						}

						flagSelect.Value.SetBaseStoppingDistance();
						var newClosest = GetClosestTarget(flagSelect.Value, positions);
						if (newClosest != null)
						{
							flagSelect.Value.ForceRecalculation = true;
							flagSelect.Value.Target = newClosest.Transform.position;
							newClosest.Free = false;
							positions.Remove(newClosest);
						}
						else
						{
							// With no free marker of its combat type left, the flag heads for the
							// raw clicked point.
							flagSelect.Value.ForceRecalculation = true;
							flagSelect.Value.Target = hit.point;
						}

						flagSelect.Value.ObjectTarget = null;
						flagSelect.Value.UpdateOrderFlag();
						ActionsManager.instance.Units.CallOnUnitOrderGivenCallback(flagSelect.Value);
					}
				}

				// Move-and-attack applies to the whole order (every selected flag), then resets.
				MoveAndAttack = false;
				if (CursorManager.instance != null)
					CursorManager.instance.SetNormalCursor();
				if (ActiveFlags.Count > 0)
					SoundManager.Instance.RandomSoundEffect(SoundLibrary.Instance.UnitMoveSounds);
				var moveVoiceFlag = ActiveFlags.FirstOrDefault(n =>
					n.Value != null && n.Value.UnitStats.Original.UnitVoiceMove.Count > 0);
				if (moveVoiceFlag.Value != null)
					SoundManager.Instance.PlayVoiceLine(moveVoiceFlag.Value.UnitStats.Original.UnitVoiceMove.GetRandomElement(),
						false);
			}
		}

		/// <summary>
		/// Linear scan for the nearest free marker with the flag's CombatType; returns null if none
		/// is free, matches or lies within 100000 units.
		/// </summary>
		private SelectionTarget GetClosestTarget(Flag flag, List<SelectionTarget> targets)
		{
			SelectionTarget closestTarget = null;
			var closestDistance = 100000f;
			foreach (var target in targets)
			{
				var distance = Vector3.Distance(flag.CachedTransform.position, target.Transform.position);
				if (target.Free && distance < closestDistance && target.CombatType == flag.UnitStats.CombatType)
				{
					closestTarget = target;
					closestDistance = distance;
				}
			}

			return closestTarget;
		}

		/// <summary>
		/// Counts every owned flag of this unit type, dead ones included.
		/// </summary>
		public int GetFlagAmount(UnitObject unit)
		{
			int val = 0;

			foreach (var flag in OwnedFlags)
			{
				if (flag.UnitStats.Original == unit)
					val++;
			}

			return val;
		}

		public bool CanPlaceAnotherFlag(UnitObject unit)
		{
			return GetFlagAmount(unit) < unit.maxFlagAmount;
		}

		/// <summary>
		/// Buildings, caravans and pets cannot be selected. The flag's instance ID is its key, so
		/// adding an already-selected flag does nothing; the SelectedFlag component marks the
		/// flag's GameObject while it is selected.
		/// </summary>
		public void addSelected(Flag flag)
		{
			if (flag.UnitStats.Original is BuildingObject || flag.UnitStats.IsCaravan || flag.UnitStats.IsPet)
			{
				return;
			}

			int id = flag.GetInstanceID();
			if (!ActiveFlags.ContainsKey(id))
			{
				flag.IsSelected = true;
				ActiveFlags.Add(id, flag);
				flag.gameObject.AddComponent<SelectedFlag>();
				SelectActiveFlag(flag);
				flag.ShowRangeInfo();
			}
		}

		/// <summary>
		/// Rebuilds ActiveFlags without the given flag, re-keyed 0, 1, 2 and so on in iteration
		/// order. When next is true and flags remain, the first remaining flag is passed back
		/// through deselect and addSelected.
		/// </summary>
		public void deselect(Flag flag, bool next = true)
		{
			var newActiveFlags = new List<Flag>();
			var i = 0;
			for (i = 0; i < ActiveFlags.Count; i++)
			{
				var f = ActiveFlags.Values.ElementAt(i);
				if ((flag == f))
				{
					flag.IsSelected = false;
					if (flag.ActiveOrderFlag != null)
						flag.ActiveOrderFlag.gameObject.SetActive(false);
					if (flag.SelectionRing != null)
						flag.SelectionRing.gameObject.SetActive(false);
					ActionsManager.instance.Units.CallFlagUnselected(flag);
					flag.HideRangeInfo();
					Destroy(flag.gameObject.GetComponent<SelectedFlag>());
					if (ActiveFlags.Count == 0)
						deselectAll();
				}
				else
				{
					newActiveFlags.Add(ActiveFlags.Values.ElementAt(i));
				}
			}

			ActiveFlags = new SerializedDictionary<int, Flag>();
			var j = 0;
			foreach (var t in newActiveFlags)
			{
				ActiveFlags.Add(j, t);
				j++;
			}

			if (ActiveFlags.Count > 0 & next == true)
			{
				Flag nextFlag = ActiveFlags.FirstOrDefault().Value;
				deselect(nextFlag);
				addSelected(nextFlag);
			}

			if (ActiveFlags.Count == 0)
			{
				deselectAll();
			}
		}

		/// <summary>
		/// Does nothing during global targeting. When checkOverUI is true and the pointer is over
		/// UI, it returns at the first selected flag, so the whole selection stays. With an empty
		/// selection it still cancels the formation and resets the cursor.
		/// </summary>
		public void deselectAll(bool checkOverUI = true)
		{
			if (TargetingManager.Instance.IsTargetingGlobal)
			{
				return;
			}

			foreach (var t in ActiveFlags)
			{
				if (checkOverUI == true)
				{
					if (EventSystem.current.IsPointerOverGameObject())
					{
						return;
					}
				}

				if (t.Value != null)
				{
					t.Value.IsSelected = false;
					if (t.Value.ActiveOrderFlag != null)
						t.Value.ActiveOrderFlag.gameObject.SetActive(false);
					if (t.Value.SelectionRing != null)
						t.Value.SelectionRing.gameObject.SetActive(false);
					t.Value.HideRangeInfo();
					ActionsManager.instance.Units.CallFlagUnselected(t.Value);
					Destroy(ActiveFlags[t.Key].gameObject.GetComponent<SelectedFlag>());
				}
			}
			
			CancelFormation();
			MoveAndAttack = false;
			SoltaVex.Citizens.Managers.CursorManager.instance.SetNormalCursor();
			ActiveFlags.Clear();
		}

		/// <summary>
		/// Same clearing as deselectAll, but it never checks the UI and leaves the formation
		/// markers and the cursor unchanged.
		/// </summary>
		public void SecondaryDeselectAll(bool checkOverUI = true)
		{
			if (TargetingManager.Instance.IsTargetingGlobal)
			{
				return;
			}

			foreach (var t in ActiveFlags)
			{
				if (t.Value != null)
				{
					t.Value.IsSelected = false;
					if (t.Value.ActiveOrderFlag != null)
						t.Value.ActiveOrderFlag.gameObject.SetActive(false);
					if (t.Value.SelectionRing != null)
						t.Value.SelectionRing.gameObject.SetActive(false);
					t.Value.HideRangeInfo();
					ActionsManager.instance.Units.CallFlagUnselected(t.Value);
					Destroy(ActiveFlags[t.Key].gameObject.GetComponent<SelectedFlag>());
				}
			}

			MoveAndAttack = false;
			ActiveFlags.Clear();
		}

		/// <summary>
		/// Acts on the battlefield's player BattlePlayer. Without LeftShift the flag replaces the
		/// selection; with LeftShift a selected flag is removed and an unselected one is added.
		/// </summary>
		public void SelectFlag(Flag flag)
		{
			bool canAddFlag = true;
			if (!Input.GetKey(KeyCode.LeftShift))
			{
				NewBattlefield.Instance.GetPlayerBattlePlayer().SecondaryDeselectAll();
			}
			else if (flag.IsSelected)
			{
				NewBattlefield.Instance.GetPlayerBattlePlayer().deselect(flag);
				canAddFlag = false;
			}

			if (canAddFlag)
			{
				NewBattlefield.Instance.GetPlayerBattlePlayer().addSelected(flag);
			}
		}
	}
}

/// <summary>
/// Decides how HoldFormationButton splits the markers: into 1, 2 or 3 lines by index, or into front
/// and back lines by combat type.
/// </summary>
public enum Formation
{
	Single,
	DoubleLine,
	TripleLine,
	FrontMissile,
	FrontMelee
}
