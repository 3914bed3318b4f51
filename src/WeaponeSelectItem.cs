/*
 * One entry of the item wheel. Awake parses SubTypeStr into a SubTypes value, and needFor shows
 * the entry only when it suits whether the input currently drives a PlayerControl or a CarControl.
 * doEvent carries out the chosen action: it reports an analytics event, checks and charges the
 * cost through Money, then dispatches by subtype to the private helpers, which act on the car or
 * player that input.current holds.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.UI;
using System;



// элемент колесика
public class WeaponeSelectItem : MonoBehaviour
{
		internal enum SubTypes
		{
				Unknown,

				// для игрока
				Human_Arm,
				Human_Skin,
				Human_Faint,
				Human_Car_Delivery,

				// для машины
				Car_Catapulta,
				Car_Respaum,
				Car_Fix,
				Car_Nitro,
				Car_Weapones,

				Count
		}

		public string SubTypeStr;                    // тип элемента строкой
		public string txt;                           // текст элемента
		public int cost;                             // цена действия

		internal RectTransform rect;
		internal Image image;
		internal SubTypes subType;

		// разобрать тип и найти компоненты
		void Awake()
		{
				// Unknown is passed as the fallback value; needFor never shows Unknown and doEvent
				// ignores it.
				subType = hEnum.ToEnum<SubTypes>(SubTypeStr, SubTypes.Unknown);
				rect = GetComponent<RectTransform>();
				image = GetComponent<Image>();
		}

		// можно ли показывать колесико для игрока
		internal bool isShowForHuman()
		{
				return subType == SubTypes.Human_Arm ||
						subType == SubTypes.Human_Skin ||
						subType == SubTypes.Human_Faint ||
						subType == SubTypes.Human_Car_Delivery;
		}

		// можно ли показывать колесико для машины
		internal bool isShowForCar()
		{
				return subType == SubTypes.Car_Catapulta ||
						subType == SubTypes.Car_Respaum ||
						subType == SubTypes.Car_Fix ||
						subType == SubTypes.Car_Nitro ||
						subType == SubTypes.Car_Weapones;
		}


		// событие выбора
		internal void doEvent(InputControl input)
		{
			// если нажимали вне колеса
		  if (!input.current || subType == SubTypes.Unknown)
		  {
		    return;
		  }

			string eventName = "WeaponeEvent";

			var parameters = new Dictionary<string, object>
			{
				{ "type", SubTypeStr }
			};

			// The event is sent before the money check, so it is recorded even when the action is
			// then refused.
			Analytics.CustomEvent(eventName, parameters);

			Debug.Log("do event " + SubTypeStr);

			// When the cost exceeds the balance, nothing is charged or done and
			// MenuEsc.AddMoney(2) is called instead; a cost of 0 passes unless the balance is
			// negative.
			if (cost > Money.Count)
			{
				MenuEsc.AddMoney(2);
				return;
			}
			
			Money.Minus(cost, "Event_"+SubTypeStr);

			// At most one of these casts is non-null, and each branch below needs the matching
			// one; e.g. Car_Fix while a player is controlled does nothing after the charge.
			CarControl car = input.current as CarControl;
			PlayerControl player = input.current as PlayerControl;

			// команды для игрока
			if (subType == SubTypes.Human_Skin && player)
			{
					SwitchPlayer(input);
			}
			if (subType == SubTypes.Human_Faint && player)
			{
				player.Faint();
			}

			// Skin and faint are separate ifs, but a subtype matches only one branch, so one
			// action runs per call.
			if (subType == SubTypes.Human_Car_Delivery && player)
			{
					DeliveryCar(player);
			}
			else
				// если catapulta - катапультировать из машины передом всех
					if (subType == SubTypes.Car_Catapulta && car)
					{
							Catapulta(input);
					}
					else
						// команды для машины
						if (subType == SubTypes.Car_Respaum && car)
						{
								car.Resp();
						}
						else if (subType == SubTypes.Car_Fix && car)
						{
								car.FixIt();
						}
						else if (subType == SubTypes.Car_Nitro && car)
						{
								FillNitro(car);
						}
						else if (subType == SubTypes.Car_Weapones && car)
						{
								FillWeapones(car);
						}
		}

		private void FillWeapones(CarControl car)
		{
				// если нужно добавим скрипт который упрощает интерфейс для оружия
				if (car.GetComponent<CarToFire>() == null)
				{
						// CarToFire is added only when the car lacks one.
						car.gameObject.AddComponent<CarToFire>();
				}

				WeaponeSetup[] arr = car.GetComponentsInChildren<WeaponeSetup>();
				for (int i = 0; i < arr.Length; i++)
				{
						// Nitro containers are skipped here; FillNitro handles them.
						if (!(arr[i].SelectPrefab is WeaponeAzot1))
						{
								arr[i].Create();
						}
				}
		}

		// дозаправить нитро для любого транспорта
		private void FillNitro(CarControl car)
		{
				// Passing true includes inactive children, so a disabled container is still found.
				WeaponeAzot1 nitro = car.GetComponentInChildren<WeaponeAzot1>(true);
				if (!nitro)
				{
						// попробовать найти нитро контейнер по настройкам
						WeaponeSetup[] arr = car.GetComponentsInChildren<WeaponeSetup>(true);
						foreach (WeaponeSetup w in arr)
						{
								// Without a container, the first setup whose prefab name contains
								// CarAzot1 and yields one is created; itemCount is zeroed so the
								// FillStep below is its only filling.
								if (w.SelectPrefab && w.SelectPrefab.name.IndexOf("CarAzot1", StringComparison.Ordinal) !=
										-1)
								{
										w.Create();
										nitro = car.GetComponentInChildren<WeaponeAzot1>(true);
										if (nitro)
										{
												nitro.itemCount = 0;
												break;
										}
								}
						}
				}
				if (nitro)
				{
						nitro.FillStep();
				}
		}

		// спавн транспортного средства
		private void DeliveryCar(Control player)
		{
				Quaternion rot = player.transform.rotation;
				// The offset is in the player's own frame: facing +z at the origin, the car
				// appears at (1.5, 0, 1.5), ahead and to the right.
				Vector3 spawn = player.transform.position + rot * new Vector3(1.5f, 0, 1.5f);
				TrafficItem civilCar = ControlArray.byType(ControlArray.Type.Car).GetOrCreate();
				// When GetOrCreate gives null, nothing spawns, though the cost is already paid.
				if (civilCar)
				{
						civilCar.EnalbeCar(null, spawn, rot);
						(civilCar.control as CarControl).Align(spawn, rot);
				}
		}

		// катапультировать пассажиров из машины
		private void Catapulta(InputControl input)
		{
				// doEvent calls this only when current is a CarControl; only the first child
				// control is thrown out, and only if it has PlayerPhysics.
				CarControl car = (CarControl)input.current;
				if (car.child_controls.NotEmpty())
				{
						Control child = car.child_controls[0];
						PlayerPhysics phys = child.GetComponent<PlayerPhysics>();
						if (phys)
						{
								phys.ExitTrougtWindow(true);
						}
				}
		}


		// поменять игрока
		private void SwitchPlayer(InputControl input)
		{
				PlayerControl curPlayer = (PlayerControl)input.current;
				// NextFrom picks the human entry after the current one; the copy takes the old
				// transform and the input before the old player is destroyed.
				Control goPlayer = ControlArray.byType(ControlArray.Type.Human).NextFrom(curPlayer);
				PlayerControl newPlayer = Instantiate(goPlayer).GetComponent<PlayerControl>();

				newPlayer.transform.SetGlobalTr(curPlayer.transform.GetGlobalTr());
				input.SetCurrent(newPlayer);

				// сменить вид при смене игрока
				RandomView view = newPlayer.GetComponent<RandomView>();
				if (view != null)
				{
						view.ChangeView();
				}


				Destroy(curPlayer.gameObject);
		}

		// нужен ли элемент для текущего управляемого объекта
		internal bool needFor(InputControl input)
		{
				// An Unknown subtype fails both checks, so it is never shown.
				if (input.current is PlayerControl && isShowForHuman())
				{
						return true;
				}
				if (input.current is CarControl && isShowForCar())
				{
						return true;
				}
				return false;
		}

}
