/// <summary>
/// Holds one shared StaticData.Data, which the static constructor builds and initializes, and hands
/// out fresh vehicle records with zeroed stats.
/// </summary>
public class StaticDb
{
    private static StaticData.Data m_data;

    public static StaticData.Data Instance
    {
        get
        {
            return m_data;
        }
    }

    public static StaticData.vehicle InstantiateVehicleRecord
    {
        get
        {
            // Each read builds a new record. The four stat fields get non-null zero Variants, and
            // the other fields stay as the vehicle constructor leaves them.
            StaticData.vehicle v = new StaticData.vehicle();
            v.attackspeed = new Sql2Cs.Variant<int>(0);
            v.damage = new Sql2Cs.Variant<int>(0);
            v.hardness = new Sql2Cs.Variant<int>(0);
            v.speed = new Sql2Cs.Variant<int>(0);

            return v;
        }

    }


    static StaticDb()
    {
        // Runs once before StaticDb is first used, so Init has finished before Instance returns
        // the data.
        m_data = new StaticData.Data();
        m_data.Init();
    }
}
