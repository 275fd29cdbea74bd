using UnityEngine;

// The ride cabin: it passes the triggers and carries the CabineSoundController.
public class Cabin : MonoBehaviour {
}
