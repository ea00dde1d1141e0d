/// <summary>
/// Enumerates two source kinds, with Module as the zero default.
/// </summary>
public enum SourceType
{
    Module = 0,
    Script = 1,
}
