using System;

/// <summary>
/// Optional hooks a script-visible target implements around each wrapped call (see Chain and
/// PropertyChain): PreProcess runs first, PostProcess may replace the result.
/// </summary>
internal interface ResultProcess
{
  void PreProcess();
  Object PostProcess(Type resultType, Object result);
}
