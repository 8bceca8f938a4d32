// A layer that the Back key closes: back() closes it and answers true, or answers false to stay open.
public interface IBackStack
{
	bool back();
}
