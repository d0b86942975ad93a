using BririMex.AWS.AS3.Model;

namespace BririMex.AWS.AS3
{
    /// <summary>
    /// The S3 operations: a response comes back for a success or a redirect, and an error status
    /// throws.
    /// </summary>
    public interface IAS3
    {
        BucketListResponse BucketList(BucketListRequest request);
        BucketAddResponse BucketAdd(BucketAddRequest request);
        ObjectAddResponse ObjectAdd(ObjectAddRequest request);
        ObjectGetResponse ObjectGet(ObjectGetRequest request);
        ObjectDeleteResponse ObjectDelete(ObjectDeleteRequest request);
    }
}
