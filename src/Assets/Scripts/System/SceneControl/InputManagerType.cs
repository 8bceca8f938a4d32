public partial class InputManager {
	// The input profiles a scene stacks (InputProfile.profileType).
	public enum Type { Normal, Menu, Game }
}
