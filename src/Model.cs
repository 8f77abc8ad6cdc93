/*
 * Declares callback delegate types for general events, loader completion, thumbnails and logo
 * picks, plus a serializable struct holding a model rotation vector and trCamPos.
 */
using LitJson;
using System;
using DG.Tweening;
using UnityEngine;

// Events delegate
public delegate string GeneralEventHandler();

public delegate void ModelsLoaderDelegate();

public delegate void MaterialsLoaderDelegate();

public delegate void ThumbsLoaderDelegate(SpecInfo spec);

public delegate void ThumbLoaderDelegate(SpecInfo spec);

public delegate void PickCustomLogoCallback(string logoFileName);

/// <summary>
/// Serializable, so Unity can store and edit both vectors in the Inspector.
/// </summary>
[System.Serializable]
public struct PoseInfo
{
    public Vector3 modelRotation;
    public Vector3 trCamPos;
}
