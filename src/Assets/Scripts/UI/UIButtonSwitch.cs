/*
 * Declares an empty MonoBehaviour component with no fields, methods or behavior.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UIButtonSwitch : MonoBehaviour
{
    
}
