/// <summary>
/// Holds one static Hashtable for the whole process; it stays null until some code assigns it.
/// </summary>
internal class SharedState
{
  internal static System.Collections.Hashtable Items;
}
