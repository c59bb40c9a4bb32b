/*
 * Property attribute holding a header and an optional message, both fixed when it is constructed.
 */
using UnityEngine;

public class InspectorNoteAttribute : PropertyAttribute
{
    public readonly string header;
    public readonly string message;

    /// <summary>
    /// The message defaults to an empty string when the caller leaves it out.
    /// </summary>
    public InspectorNoteAttribute (string header, string message = "") {
        this.header = header;
        this.message = message;
    }
}
