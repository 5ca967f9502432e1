/*
 * Forwards two calls to the CLobbyScene set through Lobby, so effect objects can trigger the
 * mystery slot opening and its sound; Lobby must be set first.
 */
using UnityEngine;
using SytaTo;

namespace SytaTo
{
    public class CLobbyEffectCallback : MonoBehaviour
    {
        private CLobbyScene _lobby;

        public CLobbyEffectCallback()
        {

        }

        public CLobbyScene Lobby
        {
            get { return _lobby; }
            set { _lobby = value; }
        }

        public void MysterySlotOpen()
        {
            _lobby.MysterySlotOpen();
        }

        public void MysteryOpenSound()
        {
            _lobby.MysteryOpenSound();
        }
    }
}
