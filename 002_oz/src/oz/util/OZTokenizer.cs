using System;
using System.Collections;
using System.IO;

namespace oz.util
{
	public class OZTokenizer
	{
		public const string Delim="#%$oz*&^";

		public OZTokenizer()
		{
		}

		/// <summary>
		/// Adjacent delimiters give empty strings and a trailing one an empty tail: split("a##b##",
		/// "##") gives {"a", "b", ""}.
		/// </summary>
		public static string[] split(string s , string token)
		{
            // Need at least one token, bottom out now
            if (token.Length < 1)
            {
                return new string[0];
            }

            // One-character tokens go to splitByWChar, which returns an empty array for an empty
            // s, not {""}.
            if (token.Length < 2)
            {
                return splitByWChar(token[0], s);
            }
                
			ArrayList l = new ArrayList();
			int left , right ;

			if(s.Length < 1)
			{	
				string[] m = {""} ;
				return m;
			}

			left = 0 ;
			right  = 0;
			right = s.IndexOf(token , left); //find the first delimiter
			while( right > -1 )
			{
				//get first and add it into the list
				l.Add( s.Substring(left , right - left) ); 

				// Skip the whole token; left never passes s.Length, so the tail is always added.
				left = right + token.Length ; //shift to remove the add one;

				//find the next delimiter
				right = s.IndexOf( token , left);
			}
			if( left <= s.Length) //put the tail 
				l.Add( s.Substring(left , s.Length - left ) );
			return (string[]) l.ToArray(typeof(string));
		}

        public static string[] splitByWChar(int tokenChar, string s)
        {
            ArrayList l = new ArrayList();
            int left, right;

            if (s.Length < 1)
            {
                return new string[0];
            }

            left = 0;
            right = 0;
            right = s.IndexOf((char)tokenChar, left); //find the first delimiter
            while (right > -1)
            {
                //get first and add it into the list
                l.Add(s.Substring(left, right - left));

                left = right + 1; //shift to remove the add one;

                //find the next delimiter
                right = s.IndexOf((char)tokenChar, left);
            }
            if (left <= s.Length) //put the tail 
                l.Add(s.Substring(left, s.Length - left));
            return (string[])l.ToArray(typeof(string));
        }
        
        /// <summary>
        /// Every element must be a string or the cast throws. {"a","b"} with "," gives "a,b".
        /// </summary>
        public static string join(string token , ArrayList strs) 
		{
            if (strs.Count == 0)
            {
                return "";
            }
            string[] strings = (string[])strs.ToArray(typeof(string));
			StringWriter s = new StringWriter() ;

			int l = strs.Count - 1;
			for(int i =0; i < l ; i++)
			{
				s.Write(strings[i]);
				s.Write(token);
			}
			s.Write(strings[l]);
			s.Flush();

			return s.ToString() ;
		}

		public static string join(string token, string [] strings)
		{
			StringWriter s = new StringWriter() ;

			// An empty array leaves l at -1, so nothing is written and "" is returned.
			int l = strings.Length - 1;
			for(int i =0; i < l ; i++)
			{
				s.Write(strings[i]);
				s.Write(token);
			}		
			if(l >= 0)
				s.Write(strings[l]);
			s.Flush();

			return s.ToString() ;
		}
	}
}
