/*
 * Fixed key bindings: Tab sets the board view, and Space launches the simulation.
 */
using UnityEngine;

namespace Default
{
  public static class KeyCodeSettings
  {
    public const KeyCode SET_BOARD_VIEW = KeyCode.Tab;
    public const KeyCode LAUNCH_SIMULATION = KeyCode.Space;
  }
}
