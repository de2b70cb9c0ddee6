/*
 * Defines a layer whose Setup adds no processors, so it runs no systems.
 */
using Pixeye.Actors;
using Sandbox;
using Sandbox.Scripts.Actors;
using UnityEngine;

// Layers are describing how we should
// run our logic. For example a physics layer should run on fixed update.

public class LayerMain : Layer<LayerMain>
{
    protected override void Setup()
    {

    }
}
