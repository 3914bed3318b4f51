/*
 * Models a car's footprint as a rotated rectangle in the XZ plane, rebuilt from the Control's body
 * position and rotation, and tests it against another footprint or a point. Update must run before
 * either Intersection call, because the constructor leaves lines unfilled and quad empty.
 */
using UnityEngine;

public struct CarLines2D {

	Vector2 car_up_left;
	Vector2 car_up_right;
	Vector2 car_back_left;
	Vector2 car_back_right;

	internal LineVector2[] lines;

	Control car;
	internal float mul_linear;
	internal float offset_w;
	internal float offset_h;

	Quad quad;

	/// <summary>
	/// With zero offsets, the footprint measures 2.6 wide by 4.8 long.
	/// </summary>
	internal CarLines2D(Control set_car) {
		lines  = new LineVector2[4];
		car = set_car;
		car_up_left = new Vector2();
		car_up_right = new Vector2();
		car_back_left = new Vector2();
		car_back_right = new Vector2();
		mul_linear = 0;
		offset_w = 0;
		offset_h = 0;
		quad =new Quad();
	}

	internal void Update() {
		Vector3 car_pos = car.body_pos;
		Quaternion car_rot = car.body_rot;
		if (mul_linear > 0) {
			// Projects the box ahead along the linear velocity; for example, velocity (0,0,10)
			// with mul_linear 0.5 shifts it 5 units along Z.
			car_pos += car.body_linearW * mul_linear;
		}
		float length = 2.4f + offset_h;
		float width  = 1.3f + offset_w;
		car_up_left  = (car_pos + car_rot * new Vector3(-width, 0, length)).xz();
		car_up_right = (car_pos + car_rot * new Vector3(width,  0, length)).xz();
		car_back_left  = (car_pos + car_rot * new Vector3(-width, 0, -length)).xz();
		car_back_right = (car_pos + car_rot * new Vector3(width,  0, -length)).xz();
		// Edges are chained corner to corner around the rectangle, and the quad takes the same
		// corners in the same order.
		lines[0] = new LineVector2(car_up_left,    car_up_right);
		lines[1] = new LineVector2(car_up_right,   car_back_right);
		lines[2] = new LineVector2(car_back_right, car_back_left);
		lines[3] = new LineVector2(car_back_left,  car_up_left);

		quad = new Quad(car_up_left, car_up_right, car_back_right, car_back_left);
	}

	internal bool Intersection(CarLines2D to) {
		 
		// Tests all 16 edge pairs and returns on the first crossing.
		for (int n = 0; n < 4; ++n) {
			LineVector2 line = lines[n];
			for (int k = 0; k < 4; ++k) {
				if (line.intersection(to.lines[k]) == true) {
					return true;
				}
			}
		}
		return false;
	}

	internal bool Intersection(Vector3 point) {
		// Height is ignored, because only the point's X and Z are tested.
		return quad.Intersection(point.xz());
	}

}
