/*
 * Request and response shapes serialized for the present exchange call.
 */
using UnityEngine;
using SyreVik.Util;
using SyreVik;

namespace PresentSystem
{
	public class RequestPresentExchange
	{
		public string PlayerId;
		public string Key;
	}
	
	public class ResponsePresentExchange
	{
		public bool Result;
	}
}
