using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

// обработка колесика выбора дополнительного предмета у игрока
public class WeaponeSelect : OnReleaseGameCheck
{
		/// <summary>
		/// Static so other scripts can tell whether the wheel is open without holding a reference
		/// to it.
		/// </summary>
		public static bool isStartSelect;            // видимость колесика для машинки
		public RectTransform tempCursor;             // временный курсор, который вращается
		public Image[] baseImages;                   // основные картинки
		public Localize txt;
		public Text cost;
		
		Canvas canvas;                               // канвас. если деактивирован, то отключен колесик и всё.
		WeaponeSelectItem[] items;                   // все предметы колесика
				
		InputControl inputOpen;                      // вход кнопка
		Image lastSelectImage;                       // последняя выбраная картинка
	
	// если есть выбрана иконка и не изменилась она
	WeaponeSelectItem selectItem
	{
		get
		{
			// An item only counts as chosen while its nearest active slot image is still the
			// highlighted one. If the highlight has moved to another slot, this yields null.
			WeaponeSelectItem item = GetWeaponeItemSelectByCurImage();
			if (item && GetNearImage(item) == lastSelectImage)
			{
				return item;
			}
			return null;
		}
	}

		
		// проверка на входы
		public override bool CheckOnRelease()
		{
				var trs = GetComponentsInChildren<Transform>(true);
				foreach (var t in trs)
				{
						// Every child must stay active except "base Sphere" and its direct
						// children. Items are hidden and shown per target only at run time.
						if (!t.gameObject.activeSelf && t.name != "base Sphere" && t.parent.name != "base Sphere")
						{
								Debug.LogError("Object(" + t.name + ") is disabled WeaponeSelect", this);
								return false;
						}
				}
				return true;
		}

		// найти все элементы под нами
		void Awake()
		{
				cost.text = string.Empty;
				items = GetComponentsInChildren<WeaponeSelectItem>();
				canvas = GetComponent<Canvas>();
				// The wheel starts hidden. SetVisible alone turns the canvas and this component
				// on.
				canvas.enabled = false;
				hCursor.CheckState();
		}

		// конец взятия колеса
		void OnDisable()
		{
				touchFingerId = -1;
				// Closing the wheel, which disables this component, is what fires the chosen
				// action. Closing with nothing highlighted fires nothing.
				if (selectItem)
				{
						selectItem.doEvent(inputOpen);
				}
				hCursor.CheckState();
		}

		// получить ближайшее изображение
		Image GetNearImage(WeaponeSelectItem item)
		{
				// minDist is only read once minImage is set, so its start value of 0 never wins.
				float minDist = 0;
				Image minImage = null;
				Vector2 point = item.image.rectTransform.anchoredPosition;
				for (int i = 0; i < baseImages.Length; i++)
				{
						Image image = baseImages[i];
						if (!image.gameObject.activeInHierarchy)
						{
								continue;
						}
						float d = (image.rectTransform.anchoredPosition - point).magnitude;

						if (minImage == null || minDist > d)
						{
								minDist = d;
								minImage = image;
						}
				}
				return minImage;
		}

		
		// вызов OnDisable - нужно добавить для правильной работы колеса
		void OnDestroy()
		{
				// The engine has already run OnDisable, and so the chosen action, for an open wheel;
				// here its pause and open flag end, and the cursor state is refreshed with no choice
				// left to fire again.
				if (enabled)
				{
						isStartSelect = false;
						Time.timeScale = 1;
				}
				lastSelectImage = null;
				OnDisable();
		}

		// обновление колеса
		void Update()
		{
				Vector2 offset = GetOffset();
				float len = offset.magnitude;
				// With an offset of length 1 or less the angle is forced to 0, so the cursor sits
				// straight up at that short length and does not jitter.
				float angle = len > 1 ? nVec2.Angle(offset.normalized, Vector2.up) : 0;
				tempCursor.anchoredPosition = nVec2.Rot(Vector2.up, angle * Mathf.Deg2Rad) * len;

				UpSelectImg();
				WeaponeSelectItem item = selectItem;
				txt.text = item ? item.txt : string.Empty;
				cost.text = item && item.cost > 0 ? item.cost + " $" : string.Empty;
		        
		        // Run last, so this frame's selection is settled before a lifted finger closes the
		        // wheel.
		        UpTouchEnd();
		}

		// обновление ухода пальца
	  void UpTouchEnd()
	  {
				// если нет пальца в рабочей области экрана
				if (touchFingerId == -1)
				{
						return;
				}
		        
        var touch = hInput.TouchByFingerId(touchFingerId);
        // A lifted finger closes the wheel. touchFingerId is cleared first, because SetVisible
        // refuses to close while a finger is tracked.
        if (!nHelp.isPressed(touch))
        {
		        touchFingerId = -1;
		        SetVisible(false, inputOpen);
				}
    }

		// выбрать иконку
		void UpSelectImg()
		{
				float minDist = 0;
				Image minImage = null;
				for (int i = 0; i < baseImages.Length; i++)
				{
						Image image = baseImages[i];
						if (!image.gameObject.activeInHierarchy)
						{
								continue;
						}
						// All active slots are dimmed each frame, then only the current highlight
						// is tinted again.
						image.color = new Color(1, 1, 1, 0.7f);
						float d = (image.rectTransform.anchoredPosition - tempCursor.anchoredPosition).magnitude;
						// Only slots within 160 units of the cursor are candidates. If none is
						// that close, the previous highlight is kept, so a centred cursor still
						// keeps the last choice.
						if (d < 160f)
						{
								if (minImage == null || minDist > d)
								{
										minDist = d;
										minImage = image;
								}
						}

				}
				if (minImage)
				{
						lastSelectImage = minImage;
				}

				if (lastSelectImage)
				{
						lastSelectImage.color = new Color(0.4117647f, 1f, 0.8784314f);
				}
		}

		// открыть скрытое колесико
		internal void SetVisible(bool b, InputControl input)
		{
				// The wheel never opens while the Esc menu is up.
				if (b && MenuEsc.me)
				{
						return;
				}
				// Repeated calls with the same state do nothing, so the time scale and the input
				// are not reset twice.
				if (b == isStartSelect)
				{
						return;
				}
				// Closing is ignored while a finger holds the wheel open. UpTouchEnd clears the
				// finger before it closes the wheel.
				if (!b && touchFingerId != -1)
				{
						return;
				}
		        
		        // при закрытии колеса считаются эти кадры
				lastTimeUp = nTime.Ms;

				isStartSelect = b;
				canvas.enabled = b;
				enabled = b;
				inputOpen = input;
				blendedMouseVector = Vector3.zero;
				
				// The game is paused while the wheel is open and runs at normal speed again once
				// it closes.
				Time.timeScale = isStartSelect ? 0 : 1;

				if (b)
				{
						lastSelectImage = null;
						for (int i = 0; i < items.Length; i++)
						{
								// Only items that fit the controlled object stay active: human
								// actions for a player, car actions for a car. Every nearest-item
								// search skips inactive ones.
								items[i].gameObject.SetActive(items[i].needFor(input));
						}

						if (touchFingerId != -1)
						{
								var touch = hInput.TouchByFingerId(touchFingerId);
								// Starts touch deltas from where the finger is now, so the cursor
								// does not jump by the finger's whole screen position.
								lastTouchPos = touch.position;
						}
						// Places the cursor and the highlight at once, without waiting for the
						// next frame.
						Update();
				}

				hCursor.CheckState();
		}




		float lastTimeUp;
		Vector2 blendedMouseVector;
		Vector2 lastTouchPos;
		internal static int touchFingerId = -1;

		// взять элемент колеса со старого выбраного изображения
		WeaponeSelectItem GetWeaponeItemSelectByCurImage()
		{
				if (!lastSelectImage)
				{
						return null;
				}
				float minDist = 0;
				WeaponeSelectItem minItem = null;
				for (int i = 0; i < items.Length; i++)
				{
						WeaponeSelectItem item = items[i];
						if (!item.gameObject.activeInHierarchy)
						{
								continue;
						}
						float d = (lastSelectImage.rectTransform.anchoredPosition - item.rect.anchoredPosition).magnitude;

						if (minItem == null || minDist > d)
						{
								minDist = d;
								minItem = item;
						}
				}
				return minItem;
		}



		// поставить правильное изображение для найденного item'a
		void SetImgSelectByItem(WeaponeSelectItem item)
		{
				float minDist = 0;
				Image minImage = null;
				for (int i = 0; i < baseImages.Length; i++)
				{
						Image image = baseImages[i];
						if (!image.gameObject.activeInHierarchy)
						{
								continue;
						}
						float d = (image.rectTransform.anchoredPosition - item.rect.anchoredPosition).magnitude;

						if (minImage == null || minDist > d)
						{
								minDist = d;
								minImage = image;
						}
				}

				lastSelectImage = minImage;
		}
		// устройство мыши/пальца
		Vector2 GetOffset()
		{
				Vector2 move = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
				float ms = nTime.Ms;
				// 1000 / 60 is integer division and gives 16. So ch is the elapsed time in 16 ms
				// frames. For example, 32 ms gives ch = 2.
				float ch = (ms - lastTimeUp) / (1000 / 60);
				lastTimeUp = ms;

				if (touchFingerId != -1)
				{
						Vector2 touch = hInput.TouchByFingerId(touchFingerId).position;
						Vector2 dd = touch - lastTouchPos;
						// Finger motion is scaled down to a tenth, then rotated back by the open
						// button's UI rotation, so dragging matches screen directions.
						dd *= 0.1f;

						if (inputOpen)
						{
								float rot = inputOpen.rectUI.eulerAngles.z;
								if (Mathf.Abs(rot) > 1)
								{
										dd = nVec2.Rot(dd, Mathf.Deg2Rad * -rot);
								}
						}

						move += dd;

						lastTouchPos = touch;
				}

				if (ch > Mathf.Epsilon)
				{
						// Smooths the motion. Each frame keeps (1 - 0.15 * ch) of the old vector, never
						// below none: at ch = 1 it keeps 85% and adds 1.5% of the new motion.
						blendedMouseVector = blendedMouseVector * Mathf.Max(0, 1 - .15f * ch) + move * .015f;
				}

				// The smoothed motion is scaled by 1100. Each stick then adds up to 150 per axis,
				// and both sticks are summed.
				float scale = 1100;
				Vector2 offset = new Vector2(blendedMouseVector.x, blendedMouseVector.y) * scale;
				
				// With no opening input, a null joystick is passed to JoyStick.GetValue.
				JoyStick joy = inputOpen ? inputOpen.inputFromJoy : null;
				scale = 150;
				offset.x += JoyStick.GetValue(JoyStick.But.R_Stick_X_p, joy) * scale - JoyStick.GetValue(JoyStick.But.R_Stick_X_m, joy) * scale;
				offset.y += JoyStick.GetValue(JoyStick.But.R_Stick_Y_p, joy) * scale - JoyStick.GetValue(JoyStick.But.R_Stick_Y_m, joy) * scale;

				offset.x += JoyStick.GetValue(JoyStick.But.L_Stick_X_p, joy) * scale - JoyStick.GetValue(JoyStick.But.L_Stick_X_m, joy) * scale;
				offset.y += JoyStick.GetValue(JoyStick.But.L_Stick_Y_p, joy) * scale - JoyStick.GetValue(JoyStick.But.L_Stick_Y_m, joy) * scale;

				return offset;

		}

}
