/*
 * Camera-specific WorldBounds type with no added members, injected into CameraController.
 */
using UnityEngine;
using Zenject;
using CatCafe.Data;
using CatCafe.Managers;
using CatCafe.Behaviours;

namespace CatCafe.CameraControl
{
    public class CameraBounds : WorldBounds
    {
    }
}
