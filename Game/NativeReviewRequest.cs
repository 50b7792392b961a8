/*
 * Offers one static, parameterless review-request call, which currently performs no work when
 * invoked.
 */
using UnityEngine;

public class NativeReviewRequest
{
    public static void RequestReview()
    {
    }
}
