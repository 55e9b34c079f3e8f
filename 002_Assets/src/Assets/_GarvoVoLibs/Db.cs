namespace Assets._GarvoVoLibs
{
    /// <summary>The client's log under the name the Assets namespaces use.</summary>
    public class Db : global::_GarvoVoLibs.Db
    {
    }
}
