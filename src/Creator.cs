/// <summary>
/// Empty class with no fields or methods; its constructor does nothing.
/// </summary>
public class Creator
{
    public Creator()
    {

    }
}
