namespace BelbeRio.Utility.GIS.OWS
{
    /// <summary>
    /// One row of the map catalogue's detail panel: a label and the selected layer's value.
    /// </summary>
    public class LayerMetadataInfo
    {
        public LayerMetadataInfo(string label, string value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; }
        public string Value { get; }
    }
}
