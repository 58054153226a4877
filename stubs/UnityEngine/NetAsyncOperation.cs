// Stand-in for Unity's UnityWebRequestAsyncOperation (UnityEngine.Networking).
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }

        internal void MarkDone() => Complete();
    }
}
