/*
 * Cell kinds, serialized to JSON by their names instead of their integer values.
 */
namespace ExpressionCells.Components
{
  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;

  [JsonConverter(typeof(StringEnumConverter))]
  public enum CellType
  {
    Text,
    Input,
    Dropdown,
  }
}
