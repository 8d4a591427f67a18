/*
 * Pairs a UI command type with an optional string parameter; the one-argument constructor leaves
 * the parameter null until setParameter assigns it.
 */
namespace Assets
{
	public class UICommand
	{
		private UICommandType type;
		private string parameter;

		public UICommand (UICommandType type)
		{
			this.type = type;
		}

		public UICommand (UICommandType type, string param)
		{
			this.type = type;
			this.parameter = param;
		}
		
		public void setParameter(string param) {
			this.parameter = param;
		}
		
		public string getParameter() {
			return parameter;
		}

		public UICommandType getCommandType() {
			return type;
		}
	}
}
