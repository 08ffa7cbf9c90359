/// <summary>
/// The player's collision receiver (PlayerController), as CollisionManagmentStorage hands it out.
/// </summary>
public interface IPlayerCollision
{
}
