/// <summary>
/// Static hub that keeps one container each for EnemyController, SensorController,
/// MeteoSensorController and EventUFOBaseController, with Add and Remove overloads chosen by
/// argument type. Clear empties every list without running any hooks. ClearEnemies first runs each
/// container's hook: pool release for enemies and UFOs, ClearGuide for meteo sensors and
/// ClearNeedle for sensors. ClearEnemiesWithoutUFO does the same but leaves the UFO list and its
/// objects untouched. The containers are static, so they are shared by all callers until cleared.
/// </summary>
public class EnemyContainers
{
    static EnemyContainer enemies = new EnemyContainer();
    static SensorContainer sensors = new SensorContainer();
    static MeteoSensorContainer meteoSensors = new MeteoSensorContainer();
    static EventUFOContainer eventUFOs = new EventUFOContainer();

    public static void Add(EnemyController script)
    {
        enemies.Add(script);
    }

    public static void Add(SensorController script)
    {
        sensors.Add(script);
    }

    public static void Add(MeteoSensorController script)
    {
        meteoSensors.Add(script);
    }

    public static void Add(EventUFOBaseController script)
    {
        eventUFOs.Add(script);
    }

    public static void Remove(EnemyController script)
    {
        enemies.Remove(script);
    }

    public static void Remove(SensorController script)
    {
        sensors.Remove(script);
    }

    public static void Remove(MeteoSensorController script)
    {
        meteoSensors.Remove(script);
    }

    public static void Remove(EventUFOBaseController script)
    {
        eventUFOs.Remove(script);
    }


    public static void Clear()
    {
        enemies.Clear();
        sensors.Clear();
        meteoSensors.Clear();
        eventUFOs.Clear();
    }

    public static void ClearEnemies()
    {
        enemies.ClearEnemies();
        sensors.ClearEnemies();
        meteoSensors.ClearEnemies();
        eventUFOs.ClearEnemies();
    }

    public static void ClearEnemiesWithoutUFO()
    {
        enemies.ClearEnemies();
        sensors.ClearEnemies();
        meteoSensors.ClearEnemies();
    }
}
