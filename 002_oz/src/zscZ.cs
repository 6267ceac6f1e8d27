/// <summary>
/// Finite-state checker for the token sequence built by ParameterParser. AddToken takes 1 for a
/// delimiter, 2 for text and 0 for end of input, moves currentNode and returns the new state; a
/// fresh instance starts at START_NODE because the field defaults to 0. Text after START_NODE or
/// FUNCTION_START gives CONST_VALUE, delimiter then text gives FUNCTION_BODY, and a second
/// delimiter gives FUNCTION_START. End is accepted only from START_NODE, CONST_VALUE or
/// FUNCTION_START, giving SUCCESS. Every other pair sets FAIL with errorMessage, and FAIL and
/// SUCCESS are final, so any later token yields FAIL.
/// </summary>
internal class zscZ
{
	public const int START_NODE	= 0;
	public const int DELIMETER = 1;
	public const int FUNCTION_START = 2;
	public const int FUNCTION_BODY = 3;
	public const int CONST_VALUE = 4;
	public const int SUCCESS = 5;
	public const int FAIL = -1;

	private int prevNode;
	private int currentNode;
	private string errorMessage;

	public zscZ()
	{
	}

	public int AddToken(int token) 
	{
		switch (currentNode)
		{
			case START_NODE :
				switch (token)
				{
					case DELIMETER :
						return setState(DELIMETER); 
					case 2 :		
						return setState(CONST_VALUE); 
					case 0 :				
						return setState(SUCCESS); 
				}
				break;

			case CONST_VALUE :
				switch (token)
				{
					case DELIMETER :
						return setState(DELIMETER); 
					case 2 :		
						return setState(FAIL, "Internal error. Continues two constant token."); 
					case 0 :				
						return setState(SUCCESS); 
				}
				break;

			case DELIMETER :
				switch (token)
				{
					case DELIMETER :
						return setState(FAIL, "Continues two delimeter token.");
					case 2 :		
						return setState(FUNCTION_BODY); 
					case 0 :				
						return setState(FAIL, "Unexpected end. Function body required"); 
				}
				break;

			case FUNCTION_BODY :
				switch (token)
				{
					case DELIMETER :
						return setState(FUNCTION_START);
					case 2 :		
						return setState(FAIL, "Internal error. Continues two constant token"); 
					case 0 :				
						return setState(FAIL, "Unexpected end. Function closer required"); 
				}
				break;

			case FUNCTION_START :
				switch (token)
				{
					case DELIMETER :
						return setState(DELIMETER); 
					case 2 :		
						return setState(CONST_VALUE); 
					case 0 :				
						return setState(SUCCESS); 
				}
				break;

			case FAIL :
				return setState(FAIL, "Internal Error. Already error occured");

			case SUCCESS :
				return setState(FAIL, "Internal Error. Already SUCCESS ");

		}
		return setState(FAIL, "Internal Error. NOT support token or state");
	}

	// getter
	public int CurrentState
	{
		get {return currentNode;} 
	}
	
	public string Errormessage
	{
		get {return errorMessage;} 
	}

	private int setState(int node) 
	{
		this.prevNode = this.currentNode;
		this.currentNode = node;
		return node;
	}

	private int setState(int node, string errMsg) 
	{
		this.errorMessage = errMsg;
		return setState(node);
	}

	private int setState(int node, string errMsg, string token) 
	{
		return setState(node, errMsg+"  Error token is "+token);
	}
}
