/*
 * Unity property attribute that stores the one field name passed to its constructor.
 */
namespace Spine.Unity
{
    public class SpineAtlasRegion : UnityEngine.PropertyAttribute
    {
        public string atlasAssetField;

        public SpineAtlasRegion(string atlasAssetField = "")
        {
            this.atlasAssetField = atlasAssetField;
        }
    }
}
