/*
 * Holds a device's reported manufacturer and model beside canonical values, a resolved flag and
 * comments; FullCanonicalName joins both canonical parts with a space.
 */
namespace Shared.Utilities
{
  public class CanonicalPhoneName
  {
    public string ReportedManufacturer { get; set; }
    public string ReportedModel { get; set; }
    public string CanonicalManufacturer { get; set; }
    public string CanonicalModel { get; set; }
    public string Comments { get; set; }
    public bool IsResolved { get; set; }
    public string FullCanonicalName { get { return CanonicalManufacturer + " " + CanonicalModel; } }
  }
}
