/*
 * Pairs a custom coordinate system's name with its content text.
 */
namespace BelbeRio.Model
{
    public class CustomCSModel
    {
        public string Name { get; set; }
        public string Content { get; set; }
    }
}
