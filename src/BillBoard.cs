/*
 * Each frame after all updates, turns this object to face a point offset ten units on every axis
 * from its grandparent.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{
    private Transform mTransform;
    private Transform mRootTransform;
    private Quaternion mRotation;

    void Awake()
    {
        mTransform = transform;
        mRootTransform = mTransform.parent.parent;
    }

    void LateUpdate()
    {
        mTransform.LookAt(mRootTransform.position + 10.0f * Vector3.one);
    }
}
