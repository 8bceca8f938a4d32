// A value that an Updater refreshes: updated() tells whether it changed, updateValue() takes the new value.
public interface UpdaterControl
{
	bool updated();
	void updateValue();
}
