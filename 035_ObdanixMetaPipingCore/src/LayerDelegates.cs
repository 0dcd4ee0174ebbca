namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Called when the current layer changes
    /// </summary>
    /// <param name="aLayerName">The name of the new current layer</param>
    public delegate void OnChangeCurrentLayerMethod(string aLayerName);

    /// <summary>
    /// Called when a model object is moved to another layer
    /// </summary>
    /// <param name="aModelObject">The model object</param>
    /// <param name="aNewLayer">The new layer of the object</param>
    public delegate void OnChangeLayerOfObjectMethod(object aModelObject, Layer aNewLayer);

    /// <summary>
    /// Called when a layer change is terminated
    /// </summary>
    public delegate void OnChangeLayerTerminateMethod();
}
