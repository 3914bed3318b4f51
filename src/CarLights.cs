/*
 * Drives a car's light objects once per frame: back lights follow the brake input, and an optional
 * timer switches front lights between full and low. Awake caches the CarControl on the same
 * object, and Update reads its physics input each frame. SetEnableBlink turns the timer on or off.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CarLights : MonoBehaviour {

	internal CarControl car;

	internal List<CarLight> lights = new List<CarLight>();

	public  bool  use_blink = false;
	public  float blink_time = 0;
	public  bool  is_blink_show = false;

	void Awake() {
		car = GetComponent<CarControl>();
	}

	void DestroySelf() {
		while (lights.NotEmpty()) {
			lights.First().DestroySelf();
		}
	}

	void Update() {
		UpdateBlink();
		bool is_break = false;
		// Brake input only counts when car, ph_car and the input flag are all present. Either
		// brake axis above 0.1 lights the back lamps; for example, v_break 0.05 and v_hadbreak 0.2
		// still gives true.
		if (car != null && car.ph_car != null && car.input) {
			is_break = car.ph_car.user_input.v_break > 0.1f || car.ph_car.user_input.v_hadbreak > 0.1f;
		}
		bool is_blink = false;

		for (int n = 0; n < lights.Count; ++n) {
			lights[n].SetEnableBack(is_break, is_blink);
		}	
		if (use_blink) {
			float dt = nTime.Game - blink_time;
			// Resetting blink_time after each toggle spaces toggles at least 200 nTime.Game units
			// apart, so the front lights alternate between full and low.
			if (dt > 200) {
				is_blink_show = !is_blink_show;
				blink_time = nTime.Game;
				if (is_blink) {
					SetEnableFront(is_blink_show);
				} else if (is_blink_show) {
					SetEnableFront(true);
				} else {
					SetEnableFrontLow(true);
				}
			}
		}	
	}

	void UpdateBlink() {
	}

	/// <summary>
	/// Acts only on a real change. Switching blinking off calls UpNeedEnableFront, which passes
	/// true and so turns the front lights fully on.
	/// </summary>
	void SetEnableBlink(bool is_enable) {
		if (use_blink != is_enable) {
			use_blink = is_enable;
			if (!use_blink) {
				UpNeedEnableFront();
			}
		}
	}

	void UpNeedEnableFront() {
		bool is_headlights = false;
		SetEnableFront(is_headlights == false);
	}

	void SetEnableFront(bool is_enable) {
		for (int n = 0; n < lights.Count; ++n) {
			CarLight light = lights[n];
			// Front-light setters skip every light whose IsBack is set.
			if (!light.IsBack) {
				light.SetEnable(is_enable);
			}
		}
	}

	void SetEnableFrontLow(bool is_enable) {
		for (int n = 0; n < lights.Count; ++n) {
			CarLight light = lights[n];
			if (!light.IsBack) {
				light.SetEnableLow(is_enable);
			}
		}
	}

}
