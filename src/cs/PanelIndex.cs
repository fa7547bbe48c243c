// A cell of the puzzle grid: x 0..6 left to right, y 0 at the bottom.
public struct PanelIndex
{
	public int x;
	public int y;

	public PanelIndex(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	// Inside the visible 7x7 grid (the match buffers are 7x7; rows 7 and up are hidden).
	public bool isValid()
	{
		return 0 <= x && x < PanelController.GRID_WIDTH && 0 <= y && y < PanelController.GRID_HEIGHT;
	}

	public static PanelIndex operator +(PanelIndex a, PanelIndex b)
	{
		return new PanelIndex(a.x + b.x, a.y + b.y);
	}

	public static PanelIndex operator -(PanelIndex a, PanelIndex b)
	{
		return new PanelIndex(a.x - b.x, a.y - b.y);
	}

	public static bool operator ==(PanelIndex a, PanelIndex b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(PanelIndex a, PanelIndex b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is PanelIndex && this == (PanelIndex)obj;
	}

	public override int GetHashCode()
	{
		return x * 31 + y;
	}
}
