/*
 * Liquid kinds with fixed integer values, where zero means none.
 */
using SharpMoleculae.Container;
using SharpMoleculae.Matters;
using UnityEngine;

namespace Items.Molecular
{
  public enum ELiquidType
  {
    None = 0,
    Water = 1,
    Kerosene = 2,
    VegetableOil = 3,
    Alcohol = 4
  }
}
