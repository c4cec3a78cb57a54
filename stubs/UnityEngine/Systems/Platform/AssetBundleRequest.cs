// Stand-in for Unity's AssetBundleRequest: a finished load from a bundle that found nothing.
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest()
        {
            Finish();
        }

        public Object asset => null;
    }
}
