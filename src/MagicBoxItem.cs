/// <summary>
/// A reward entry: Chance is its relative weight in the box draw, and Incremet grants it.
/// </summary>
public abstract class MagicBoxItem
{
	public MagicBoxItem(string name, int chance)
	{
        Name = name;
        Chance = chance;
    }

	public string Name { get; set; }

	public int Chance { get; set; }

	public abstract void Incremet();
}
