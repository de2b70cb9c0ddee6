/*
 * Adds the mass, metal-in-liquid and ice-in-liquid processors to this layer in Setup, so the layer
 * drives those three experiment systems together.
 */
using Pixeye.Actors;
using Sandbox;
using Sandbox.Scripts.Actors;
using UnityEngine;

// Layers are describing how we should
// run our logic. For example a physics layer should run on fixed update.

public class LayerLab : Layer<LayerLab>
{
    protected override void Setup()
    {
        // Link systems to our layer.
        Add<Sandbox.Scripts.Actors.ProcessorMeasureMass>();
        Add<Sandbox.Scripts.Actors.ProcessorMetalInLiquid>();
        Add<Sandbox.Scripts.Actors.ProcessorIceInLiquid>();
       
    }
}
