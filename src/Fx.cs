/*
 * Hub for effect events: gameplay code calls the Fire methods, which raise the matching event for
 * any subscribed effect components. The most recently awakened Fx is reachable through the static
 * sInstance.
 */
using UnityEngine;

public class Fx : MonoBehaviour 
{

    public delegate void OnAction();
    public delegate void OnAction<T>(T inT);
    public delegate void OnAction<T, U>(T inT, U inU);

    public static Fx sInstance;

    public event OnAction<Color> HandleSphereAbsorb;
    public event OnAction<Color> HandleSphereBirth;
    public event OnAction<Color, Vector3> HandleSphereDeath;
    public event OnAction<Color> HandlePlayerColorChange;

    /// <summary>
    /// Each Fire method does nothing when no listener is subscribed.
    /// </summary>
    public void FirePlayerColorChange(Color inColor)
    {
        if(HandlePlayerColorChange != null)
        {
            HandlePlayerColorChange(inColor);
        }
    }
    public void FireSphereAbsorb(Color inColor)
    {
        if(HandleSphereAbsorb != null)
        {
            HandleSphereAbsorb(inColor);
        }
    }
    public void FireSphereBirth(Color inColor)
    {
        if(HandleSphereBirth != null)
        {
            HandleSphereBirth(inColor);
        }
    }
    public void FireSphereDeath(Color inColor, Vector3 inPos)
    {
        if(HandleSphereDeath != null)
        {
            HandleSphereDeath(inColor, inPos);
        }
    }
    void Awake()
    {
        // A second Fx waking replaces the first here, and destroying either one clears the field.
        sInstance = this;
    }
    void OnDestroy()
    {
        sInstance = null;
    }

}
