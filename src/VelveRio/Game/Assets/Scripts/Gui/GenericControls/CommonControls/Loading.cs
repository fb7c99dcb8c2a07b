/*
 * Empty component that declares no fields or methods.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour {
}
