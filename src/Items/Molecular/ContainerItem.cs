/*
 * Links a scene item to a simulated liquid container and keeps its fill display in step with it.
 * Metal and ice signals from the lab layer change the liquid's temperature and volume, and
 * FillWith and PourTo move matter through the underlying Container. Two coroutines then ease a
 * blend-shape weight and a "V" text label toward the current volume. Metal dropped in while the
 * container holds no matter is kept in reservedVolume and folded into the next fill or pour.
 */
using System.Collections;
using Data;
using Default;
using Pixeye.Actors;
using Sandbox.Scripts.Actors;
using SharpMoleculae.Matters;
using UnityEngine;
using UnityEngine.UI;
using Component = Sandbox.Scripts.Actors.Component;

namespace Items.Molecular
{
    

    public class ContainerItem : ItemBase , IContainer, 
        IReceive<SignalMetalInLiquid>, 
        IReceive<SignalIceInLiquid>
    {
        
        [FoldoutGroup("Components")] public ComponentContainer componentContainer;
        /// <summary>
        /// Volume displaced by submerged metal; LiquidVolumeInMilliLiters adds it to Matter.Volume,
        /// so it raises the shown level without changing the matter's own volume or mass.
        /// </summary>
        public float additionalLiquidLevel;
        /// <summary>
        /// Indexes itemData.SkinnedMeshRenderers to pick the renderer; the weight is always written
        /// to that renderer's blend shape 0.
        /// </summary>
        [SerializeField] private int blendShapeId = 1;
        /// <summary>
        /// Scales millilitres into blend-shape weight: 120 ml at 0.4 gives a weight of 48.
        /// </summary>
        [SerializeField] private float blendShapeWeightMultiplier = 0.4f;
        [SerializeField] private Text vText;

        /// <summary>
        /// These two hold the last values shown, so each new animation starts from where the
        /// previous one stopped.
        /// </summary>
        private float _textVolume;
        private float _meshVolume;
        private const float Duration = 0.5f;

        /// <summary>
        /// Metal volume added or removed while the container has no matter; FillWith and PourTo add
        /// it to the next transfer and reset it to zero.
        /// </summary>
        private double reservedVolume = 0;

        protected override void Setup()
        {
            base.Setup();
            entity.Set(componentContainer);
        }

        public override void HandleEnable()
        {
            // Subscribes to lab-layer signals while enabled; HandleDisable removes the
            // subscription again.
            Layer<LayerLab>.AddSignal(this);
        }


        public override void HandleDisable()
        {
            Layer<LayerLab>.RemoveSignal(this);
        }
        public void HandleSignal(in SignalMetalInLiquid arg)
        {
            // Only signals addressed to this item's entity are handled.
            if(arg.id != entity.id)
                return;

            ComponentVolume componentVolume = Component.ComponentVolume(in arg.entity);

            if (arg.isAdd)
            {
                // With no matter there is nothing to heat, so the metal's volume is only reserved
                // and the display is left as it is.
                if (Container?.Matter == null)
                {
                    reservedVolume += componentVolume.value;
                    return;
                } 
                else
                {   
                    ComponentMass componentMass = Component.ComponentMass(in arg.entity);
                    ComponentTemperature componentTemperature = Component.ComponentTemperature(in arg.entity);
                     
                    var m = Container.Matter;
                    
                    // Heat balance weighted by mass and specific heat: liquid of mass 0.1 and
                    // specific heat 4200 at 300, plus metal of mass 0.1 and specific heat 400 at
                    // 400, gives 142000 / 460 ≈ 308.7.
                    Container.Matter.Temperature =
                        ((m.Mass * m.SpecificHeat * m.Temperature)
                            + (componentMass.value * componentTemperature.specificHeat *
                               componentTemperature.temperature)) /
                        ((m.Mass * m.SpecificHeat) + (componentMass.value * componentTemperature.specificHeat));
                
                    // The metal takes the same equilibrium temperature as the liquid.
                    componentTemperature.temperature = Container.Matter.Temperature;
                    additionalLiquidLevel += (float) componentVolume.value;
                }
            }
            else
            {
                if (Container?.Matter == null)
                {
                    // Removing metal before any liquid arrived takes back its reserved volume.
                    reservedVolume -= componentVolume.value;
                    return;
                }
                else
                {
                    additionalLiquidLevel -= (float) componentVolume.value;
                }
            }

            // Animates from the last shown values to the new volume.
            StartCoroutine(CorUpdateVolumeMesh());
            StartCoroutine(CorUpdateVolumeText());
        }

        
        public void HandleSignal(in SignalIceInLiquid arg)
        {
            // Ice is ignored unless this item holds matter to melt into.
            if(arg.id != entity.id || Container?.Matter == null)
                return;

            ent iceEnt = arg.entity;
            // The collider is removed and the ice's matter is poured in at a fixed volume of
            // 0.03625 before the ice itself is told to melt.
            iceEnt.Remove<ComponentCollider>();
            
            FillWith(arg.matter, 0.03625);
            
            arg.ice.Melt();
        }

        /// <summary>
        /// Null until a subclass assigns it; the null-conditional reads treat a missing container
        /// or matter as empty.
        /// </summary>
        public SharpMoleculae.Container.Container Container { get; protected set; }

        public Text VText => vText;

        protected void SetBlendShapeId(int id)
        {
            blendShapeId = id;
        }
        
        protected void SetBlendShapeWeightMultiplier(float m)
        {
            blendShapeWeightMultiplier = m;
        }

        /// <summary>
        /// Adds reservedVolume both to the source liquid and to the requested volume, so earlier
        /// metal is counted in the new matter: a request of 0.1 with 0.02 reserved moves 0.12.
        /// Container.FillWith then caps the amount at the liquid's volume and the container's
        /// capacity.
        /// </summary>
        public void FillWith(Matter liquid, double volume)
        {
            // Stops running display animations so they don't keep writing stale targets alongside
            // the new ones.
            StopAllCoroutines();

            liquid.Volume += reservedVolume;
            volume += reservedVolume;
            reservedVolume = 0;
            
            Container?.FillWith(liquid, volume);
            StartCoroutine(CorUpdateVolumeMesh());
            StartCoroutine(CorUpdateVolumeText());
        }
        
        /// <summary>
        /// A volume of zero or less, including the default -1, pours everything; a positive one
        /// pours that much. Reserved metal volume goes to the target's matter and is added to the
        /// request, so with 0 reserved the default stays -1 and the whole content moves.
        /// </summary>
        public void PourTo(IContainer container, double volume = -1)
        {
            StopAllCoroutines();

            // An empty target has no matter to take the reserved volume yet.
            if (container.Container.Matter != null)
                container.Container.Matter.Volume += reservedVolume;
            volume += reservedVolume;
            reservedVolume = 0;
            
            if (volume <= 0)
            {
                Container.PourTo(container.Container);
            }
            else
            {
                Container.PourTo(container.Container, volume);
            }

            // Both the target and this item animate their displays toward their new volumes.
            StartCoroutine(container.CorUpdateVolumeMesh());
            StartCoroutine(container.CorUpdateVolumeText());
            StartCoroutine(CorUpdateVolumeMesh());
            StartCoroutine(CorUpdateVolumeText());
        }

        /// <summary>
        /// Eases the weight from the last shown volume to the current one over Duration seconds,
        /// one step per frame; t grows by deltaTime / Duration, about 30 frames at 60 fps. The
        /// assignment after the loop lands exactly on the target, since t stops short of 1.
        /// </summary>
        public IEnumerator CorUpdateVolumeMesh()
        {
            var volume = LiquidVolumeInMilliLiters();
                
            var actualVolume = _meshVolume;
            for (var t = 0f; t < 1f; t += Time.deltaTime / Duration)
            {
                var lerp = Mathf.Lerp(actualVolume, volume, t);
                
                _meshVolume = lerp;
                
                itemData.SkinnedMeshRenderers[blendShapeId].SetBlendShapeWeight(0, lerp * blendShapeWeightMultiplier);
                yield return null;
            }

            _meshVolume = volume;
            
            itemData.SkinnedMeshRenderers[blendShapeId].SetBlendShapeWeight(0, volume * blendShapeWeightMultiplier);
        }


        /// <summary>
        /// Same easing as CorUpdateVolumeMesh, but writes the rounded millilitres after a "V" line
        /// into the label.
        /// </summary>
        public IEnumerator CorUpdateVolumeText()
        {
            var volume = LiquidVolumeInMilliLiters();
            
            var actualVolume = _textVolume;
            for (var t = 0f; t < 1f; t += Time.deltaTime / Duration)
            {
                var lerp = Mathf.Lerp(actualVolume, volume, t);

                _textVolume = lerp;
                
                vText.text = "V\n" + Mathf.RoundToInt(lerp);
                yield return null;
            }

            _textVolume = volume;
            
            vText.text = "V\n" + Mathf.RoundToInt(volume);
        }

        /// <summary>
        /// Matter volume plus the metal level, times 1000: 0.1 + 0.02 gives 120. With no matter the
        /// result is 0, even if metal is present.
        /// </summary>
        float LiquidVolumeInMilliLiters()
        {
            float v;
            if(Container?.Matter == null)
                v = 0;
            else
                v = ((float) Container.Matter.Volume + additionalLiquidLevel);
            v *= 1000;

            return v;
        }
    }
}
