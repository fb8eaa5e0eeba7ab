/*
 * Declares an empty MonoBehaviour with no fields, methods or Unity callbacks.
 */
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;

public class NoNetworkServer : MonoBehaviour
{

}
