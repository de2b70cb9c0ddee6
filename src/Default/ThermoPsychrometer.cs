/*
 * Psychrometer item that, when the simulation starts, runs two coroutines. They move the
 * _DisplacementY value of material slots 2 and 11 toward 0.795 over 3.5 seconds and toward 0.695
 * over 2.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Default
{
    public class ThermoPsychrometer : ItemBase
    {
        private Material left;
        private Material right;

        public override void EnableSimulation()
        {
            StartCoroutine(CoroutineSetTemperatureLeft(0.795f));
            StartCoroutine(CoroutineSetTemperatureRight(0.695f));
        }

        private IEnumerator CoroutineSetTemperatureLeft(float targetNumber)
        {
            left = itemData.MeshRenderers[0].materials[2];
            float actualNumber = left.GetFloat("_DisplacementY");
            // t rises by frame time over duration, and each frame lerps from the last written
            // value, so the value closes in faster than linearly; the loop exits once t reaches 1
            // without writing the exact target.
            for (float duration = 3.5f, t = 0; t < 1; t += Time.deltaTime / duration)
            {
                actualNumber = Mathf.Lerp(actualNumber, targetNumber, t);
                left.SetFloat("_DisplacementY", actualNumber);
                yield return null;
            }
        }
        
        private IEnumerator CoroutineSetTemperatureRight(float targetNumber)
        {
            right = itemData.MeshRenderers[0].materials[11];
            float actualNumber =right.GetFloat("_DisplacementY");
            for (float duration = 2.5f, t = 0; t < 1; t += Time.deltaTime / duration)
            {
                actualNumber = Mathf.Lerp(actualNumber, targetNumber, t);
                right.SetFloat("_DisplacementY", actualNumber);
                yield return null;
            }
        }

    }
}
