// Stand-in for the Steam client's manager component that the game adds at start: no Steam client runs here.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
}
