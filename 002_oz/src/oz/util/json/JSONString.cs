/*
 * Declares a single method that returns an object's JSON text as a String.
 */
using System;

namespace oz.util.json
{
	public interface JSONString {
		String toJSONString();
	}
}
