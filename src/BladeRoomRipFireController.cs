/// <summary>
/// Rip-fire badge of the blade room in modify mode. It works as the opponent-select one: the flame
/// and explosion, in the driver's rip-fire colour, show when the disc or the driver has rip fire.
/// </summary>
public class BladeRoomRipFireController : OpponentSelectRipFireController {
}
