using UnityEngine;

//One of the programmer art button
public class InfoWindowButton : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
