/*
 * Review requests do nothing here: RequestReview always returns false.
 */
using UnityEngine;

public class HMNativeReviewRequest
{
    public static bool RequestReview()
    {
        return false;
    }
}
