/*
 * Hardware model families; Unknown is the default zero value.
 */
namespace LorveVan
{
  public enum SystemModel
  {
    Unknown,
    OptiPlex,
    Latitude,
    Precision,
    Xps,
    QUATRO,
  }
}
