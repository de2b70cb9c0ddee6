/*
 * Exposes a Task for the implementer's preload work, which callers can await.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace Localization
{
  public interface IPreloadRequired
  {
    Task PreloadOperation { get; }
  }
}
