	
/// <summary>
/// Holds account identifiers: the constructor takes userId and playerId and gets uuId from
/// UniqueIdintifierPlugin.Uuid, while deviceType and ralbenorId keep their default of zero.
/// </summary>
public class AcountData
{	
	public string 	uuId{get;private set;}
	public int 		deviceType{get;private set;}
	public int 		userId{get;private set;}
	public int		playerId{get;private set;}
	public int		ralbenorId{get;private set;}

	public AcountData(int userId_, int playerId_)
	{
		uuId = UniqueIdintifierPlugin.Uuid();
		userId = userId_;
		playerId = playerId_;
	}
}
