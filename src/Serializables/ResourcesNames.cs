namespace Serializables
{
    /// <summary>
    /// Holds no names yet; Enemy.cs and GestureManager.cs only alias it as Resources.
    /// </summary>
    public class ResourcesNames
    {
    }
}
