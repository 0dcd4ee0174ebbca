using System.ServiceModel;

/// <summary>
/// The wire names in Name must match the service side exactly; renaming the C# members leaves the
/// contract unchanged, but changing these strings breaks callers.
/// </summary>
[System.ServiceModel.ServiceContractAttribute(Name = "hKbV0NIkrxmjDtgaD7cJbeLP")]
[System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
public interface IPayloadTransform
{
    [System.ServiceModel.OperationContractAttribute(Name = "EIGwTGOrLkVIf0FnPhJw9iR")]
    [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
    byte[] TransformPayload([System.ServiceModel.MessageParameterAttribute(Name = "d2QSbxaR18gYVFU8I0")] byte[] payload);
}
