// Stand-in for the Crittercism crash-reporting service: breadcrumbs are kept in memory.
using System.Collections.Generic;

public class Crittercism
{
	readonly List<string> _breadcrumbs = new List<string>();

	public IReadOnlyList<string> breadcrumbs => _breadcrumbs;

	public void LeaveBreadcrumb(string breadcrumb)
	{
		lock (_breadcrumbs)
			_breadcrumbs.Add(breadcrumb);
	}
}
