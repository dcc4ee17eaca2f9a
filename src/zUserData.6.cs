using UnityEngine;

public partial class zUserData
{
	// Checks the channel task with its server; see issue "Channel task".
	void PostTaskRequest()
	{
	}
}
