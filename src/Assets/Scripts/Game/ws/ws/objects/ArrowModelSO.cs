/*
 * ScriptableObject asset holding one ArrowModel, initialized to a new instance.
 */
using UnityEngine;

public class ArrowModelSO : ScriptableObject
{
    public ArrowModel model = new ArrowModel();
}
