/*
 * A NetworkLobbyManager subclass whose OnEnable, OnDisable and OnGUI hooks are empty, so all lobby
 * behaviour comes from the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

public class LobbyPanel : NetworkLobbyManager
{
    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void OnGUI()
    {
    }
}
