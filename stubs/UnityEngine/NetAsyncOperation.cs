// Stand-in for Unity's UnityWebRequestAsyncOperation (UnityEngine.Networking).
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        internal void MarkDone() => Complete();
    }
}
