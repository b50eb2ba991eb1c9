/*
 * Plain data holder that pairs a model identifier with a display name.
 */
namespace ArmoniaProManager.Plugin.CustomModelBuilder.Model
{
    public class FlexaModel
    {

        public string ModelId { get; set; }
        public string Name { get; set; }
    }
}
