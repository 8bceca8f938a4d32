/*
 * Each frame, pushes the accelerometer reading, negated, to those IAccelerationInput targets
 * gathered in Awake that getActives returns.
 */
using UnityEngine;

public class AccelerationInput : InputSpecialization {
    public interface IAccelerationInput {
        void acceleration(Vector3 direction);
    }

    protected IAccelerationInput[] accelerationInputs;

    protected void Awake() {
        accelerationInputs = getTargets<IAccelerationInput>();
    }

    public void Update() {
        // A reading of exactly zero is skipped, so targets get no call that frame rather than a
        // zero vector.
        if (SystemInfo.supportsAccelerometer && Input.acceleration != Vector3.zero) {
            Vector3 acceleration = - Input.acceleration;

            foreach (var t in getActives(accelerationInputs)) {
                t.acceleration(acceleration);
            }
        }
    }
}
