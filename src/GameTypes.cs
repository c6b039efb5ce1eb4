/*
 * Plain serializable settings: the flight forces and gravity with the flight object, and a pet's
 * prefabs for levels one to three; Level.Role fills both.
 */
using UnityEngine;

[System.Serializable]
public class Flight
{
    public bool flightEnable;
    public bool isFlightPressed;
    public float flightForce = 10f;
    public float flightGravity = -10f;
    public GameObject fligtObject;
}

[System.Serializable]
public class PetStruct
{
    public GameObject level1;
    public GameObject level2;
    public GameObject level3;
}

[System.Serializable]
public class Prop
{
}

public class HideInNormalInspector : PropertyAttribute
{
}

public enum PayMethod
{
    PayMethod_Unknow
}
