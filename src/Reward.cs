/// <summary>
/// One line of a reward: how many of one medal kind (jewels and tickets included).
/// </summary>
public class Reward
{
    public MedalType type;
    public int count;
}
