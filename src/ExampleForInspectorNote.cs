/*
 * Shows how the InspectorNote attribute is used: it is placed on otherwise unused bool fields so
 * that a note header, with optional text, appears above the fields that follow.
 */
using UnityEngine;

public class ExampleForInspectorNote : MonoBehaviour
{
    [InspectorNote("Usage", "Apply to some unused boolean, its Unity PropertyDrawer just displays this stuff")]
    public bool noteIntroduction;
    public float someFloat;
    public bool aBoolean;

    [InspectorNote("Header Only", "")]
    public bool noteHeaderOnly;
    public int MoreStuff;
    public Transform usualUnityStuff;

    [InspectorNote("Internal", "I like doing \"Internal\" sections instead of HideInInspector now")]
    public bool noteInternal;
    public float yetMoreStuff;
    public int hoorayPropertyDrawer;
    public float anotherFloat = 5.0f;
}
