/// <summary>
/// Decoder of the escapes in a script string constant (see StringConstNode). The implementations
/// are DefaultStrConstDecoder and JapaneseStrConstDecoder.
/// </summary>
internal interface zmjZ
{
    string DecodeStrConst(string _str);
}
