namespace bridenex.support
{
	/// <summary>
	/// Abstract LogOutput
	/// </summary>
	public abstract class LogOutput
	{
		public LogOutput()
		{			
		}
		
		/// <summary>
		/// Writes a message of the given level to the output
		/// </summary>
		public abstract void output(int level, string msg);
		public abstract void close();
		protected Logger parent =null;

		/// <summary>
		/// Logger.addOutput calls this, so parent is set for outputs added that way.
		/// </summary>
		public void setParent(Logger parent)
		{
			this.parent = parent;
		}
	}
}
