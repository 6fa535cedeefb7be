/// <summary>
/// Empty public class holding only a parameterless constructor.
/// </summary>
public class Class1
{
    public Class1() { }
}
