/*
 * Backtracking lookahead for ScriptParser, plus the token cursor, the expected-token record and
 * the records that let a lookahead be replayed. Every scan method here returns true when its
 * sub-scan does not match and false when it does. The choice methods save the shared scan position
 * xlQQ once, rewind it before each next try, and stop at the first alternative that matches.
 * JJConsumeToken and XOwq walk one linked token chain through xXcQ links and call x7PQ.X9rq only
 * where a link is still empty. JJSave files per-slot records in x8PQ whose lifetime is measured
 * against the match counter xdQQ; XPwq reruns the live records, and JJConsumeToken periodically
 * drops the start tokens of stale ones.
 */
using System.Collections;
using System.Web.Security;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Data.OracleClient;


internal partial class ScriptParser
{
	/// <summary>
	/// Tries sixty alternatives in order, each from the same start token. A true result from an
	/// alternative means it did not match. The first false result ends the search with false; this
	/// returns true only when every alternative returns true.
	/// </summary>
	private bool XIvq ( )
	{
		// Held in a local rather than a field, so a nested choice method that saves its own start
		// token cannot overwrite this one while the sixty tries run.
		ScriptToken saved = xlQQ;
		// xlQQ is reset before every next try. Without the reset, an alternative would start after
		// tokens that a failed one had already scanned.
		if ( XWvq ( ) )
		{
			xlQQ = saved;
			// For example, if XWvq and XXvq both report no match and XYvq matches, xlQQ is rewound
			// twice and the XYvq branch returns false. XZvq and every later alternative never run,
			// and xlQQ stays where XYvq's scan stopped.
			if ( XXvq ( ) )
			{
				xlQQ = saved;
				if ( XYvq ( ) )
				{
					xlQQ = saved;
					if ( XZvq ( ) )
					{
						xlQQ = saved;
						if ( X1vq ( ) )
						{
							xlQQ = saved;
							if ( X2vq ( ) )
							{
								xlQQ = saved;
								if ( X3vq ( ) )
								{
									xlQQ = saved;
									if ( X4vq ( ) )
									{
										xlQQ = saved;
										if ( X5vq ( ) )
										{
											xlQQ = saved;
											if ( X6vq ( ) )
											{
												xlQQ = saved;
												if ( X7vq ( ) )
												{
													xlQQ = saved;
													if ( X8vq ( ) )
													{
														xlQQ = saved;
														if ( X9vq ( ) )
														{
															xlQQ = saved;
															if ( Xawq ( ) )
															{
																xlQQ = saved;
																if ( Xbwq ( ) )
																{
																	xlQQ = saved;
																	if ( Xcwq ( ) )
																	{
																		xlQQ = saved;
																		if ( Xdwq ( ) )
																		{
																			xlQQ = saved;
																			if ( Xewq ( ) )
																			{
																				xlQQ = saved;
																				if ( Xfwq ( ) )
																				{
																					xlQQ = saved;
																					if ( Xgwq ( ) )
																					{
																						xlQQ = saved;
																						if ( Xhwq ( ) )
																						{
																							xlQQ = saved;
																							if ( Xiwq ( ) )
																							{
																								xlQQ = saved;
																								if ( Xjwq ( ) )
																								{
																									xlQQ = saved;
																									if ( Xkwq ( ) )
																									{
																										xlQQ = saved;
																										if ( Xlwq ( ) )
																										{
																											xlQQ = saved;
																											if ( Xmwq ( ) )
																											{
																												xlQQ = saved;
																												if ( Xnwq ( ) )
																												{
																													xlQQ = saved;
																													if ( Xowq ( ) )
																													{
																														xlQQ = saved;
																														if ( Xpwq ( ) )
																														{
																															xlQQ = saved;
																															if ( Xqwq ( ) )
																															{
																																xlQQ = saved;
																																if ( Xrwq ( ) )
																																{
																																	xlQQ = saved;
																																	if ( Xswq ( ) )
																																	{
																																		xlQQ = saved;
																																		if ( Xtwq ( ) )
																																		{
																																			xlQQ = saved;
																																			if ( Xuwq ( ) )
																																			{
																																				xlQQ = saved;
																																				if ( Xvwq ( ) )
																																				{
																																					xlQQ = saved;
																																					if ( Xwwq ( ) )
																																					{
																																						xlQQ = saved;
																																						if ( Xxwq ( ) )
																																						{
																																							xlQQ = saved;
																																							if ( Xywq ( ) )
																																							{
																																								xlQQ = saved;
																																								if ( Xzwq ( ) )
																																								{
																																									xlQQ = saved;
																																									if ( XAwq ( ) )
																																									{
																																										xlQQ = saved;
																																										if ( XBwq ( ) )
																																										{
																																											xlQQ = saved;
																																											if ( XCwq ( ) )
																																											{
																																												xlQQ = saved;
																																												if ( XDwq ( ) )
																																												{
																																													xlQQ = saved;
																																													if ( XEwq ( ) )
																																													{
																																														xlQQ = saved;
																																														if ( XFwq ( ) )
																																														{
																																															xlQQ = saved;
																																															if ( XGwq ( ) )
																																															{
																																																xlQQ = saved;
																																																if ( XHwq ( ) )
																																																{
																																																	xlQQ = saved;
																																																	if ( XIwq ( ) )
																																																	{
																																																		xlQQ = saved;
																																																		if ( XJwq ( ) )
																																																		{
																																																			xlQQ = saved;
																																																			if ( XKwq ( ) )
																																																			{
																																																				xlQQ = saved;
																																																				if ( XLwq ( ) )
																																																				{
																																																					xlQQ = saved;
																																																					// The nine LookaheadChoice tries come after all
																																																					// fifty-one X-named wrappers. They run only when
																																																					// every wrapper above has reported no match, so a
																																																					// wrapper that matches the same tokens hides them.
																																																					if ( LookaheadChoice01 ( ) )
																																																					{
																																																						xlQQ = saved;
																																																						if ( LookaheadChoice02 ( ) )
																																																						{
																																																							xlQQ = saved;
																																																							if ( LookaheadChoice03 ( ) )
																																																							{
																																																								xlQQ = saved;
																																																								if ( LookaheadChoice04 ( ) )
																																																								{
																																																									xlQQ = saved;
																																																									if ( LookaheadChoice05 ( ) )
																																																									{
																																																										xlQQ = saved;
																																																										if ( LookaheadChoice06 ( ) )
																																																										{
																																																											xlQQ = saved;
																																																											if ( LookaheadChoice07 ( ) )
																																																											{
																																																												xlQQ = saved;
																																																												if ( LookaheadChoice08 ( ) )
																																																												{
																																																													xlQQ = saved;
																																																													if ( LookaheadChoice09 ( ) )
																																																													{
																																																														// No rewind follows the last try. xlQQ therefore
																																																														// stands where LookaheadChoice09 stopped, not at the
																																																														// saved start token, when true is returned.
																																																														return true;
																																																													}
																																																													// On a match, xlQQ is left where the matching
																																																													// alternative stopped. The order of the tries
																																																													// therefore also decides the position left in xlQQ.
																																																													if ( 0 == xfQQ && xlQQ == xhQQ )
																																																													{
																																																														// This branch is reached when LookaheadChoice09
																																																														// matched after all fifty-nine earlier tries had
																																																														// reported no match.
																																																														return false;
																																																													}
																																																												}
																																																												else
																																																													if ( 0 == xfQQ && xlQQ == xhQQ )
																																																												{
																																																													// LookaheadChoice08 matched here, so
																																																													// LookaheadChoice09 was never tried. Each else
																																																													// branch further out answers in the same way for one
																																																													// alternative earlier in the list.
																																																													return false;
																																																												}
																																																											}
																																																											else
																																																												if ( 0 == xfQQ && xlQQ == xhQQ )
																																																											{
																																																												return false;
																																																											}
																																																										}
																																																										else
																																																											if ( 0 == xfQQ && xlQQ == xhQQ )
																																																										{
																																																											return false;
																																																										}
																																																									}
																																																									else
																																																										if ( 0 == xfQQ && xlQQ == xhQQ )
																																																									{
																																																										return false;
																																																									}
																																																								}
																																																								else
																																																									if ( 0 == xfQQ && xlQQ == xhQQ )
																																																								{
																																																									return false;
																																																								}
																																																							}
																																																							else
																																																								if ( 0 == xfQQ && xlQQ == xhQQ )
																																																							{
																																																								return false;
																																																							}
																																																						}
																																																						else
																																																							if ( 0 == xfQQ && xlQQ == xhQQ )
																																																						{
																																																							return false;
																																																						}
																																																					}
																																																					else
																																																						if ( 0 == xfQQ && xlQQ == xhQQ )
																																																					{
																																																						return false;
																																																					}
																																																				}
																																																				else
																																																					if ( 0 == xfQQ && xlQQ == xhQQ )
																																																				{
																																																					return false;
																																																				}
																																																			}
																																																			else
																																																				if ( 0 == xfQQ && xlQQ == xhQQ )
																																																			{
																																																				return false;
																																																			}
																																																		}
																																																		else
																																																			if ( 0 == xfQQ && xlQQ == xhQQ )
																																																		{
																																																			return false;
																																																		}
																																																	}
																																																	else
																																																		if ( 0 == xfQQ && xlQQ == xhQQ )
																																																	{
																																																		return false;
																																																	}
																																																}
																																																else
																																																	if ( 0 == xfQQ && xlQQ == xhQQ )
																																																{
																																																	return false;
																																																}
																																															}
																																															else
																																																if ( 0 == xfQQ && xlQQ == xhQQ )
																																															{
																																																return false;
																																															}
																																														}
																																														else
																																															if ( 0 == xfQQ && xlQQ == xhQQ )
																																														{
																																															return false;
																																														}
																																													}
																																													else
																																														if ( 0 == xfQQ && xlQQ == xhQQ )
																																													{
																																														return false;
																																													}
																																												}
																																												else
																																													if ( 0 == xfQQ && xlQQ == xhQQ )
																																												{
																																													return false;
																																												}
																																											}
																																											else
																																												if ( 0 == xfQQ && xlQQ == xhQQ )
																																											{
																																												return false;
																																											}
																																										}
																																										else
																																											if ( 0 == xfQQ && xlQQ == xhQQ )
																																										{
																																											return false;
																																										}
																																									}
																																									else
																																										if ( 0 == xfQQ && xlQQ == xhQQ )
																																									{
																																										return false;
																																									}
																																								}
																																								else
																																									if ( 0 == xfQQ && xlQQ == xhQQ )
																																								{
																																									return false;
																																								}
																																							}
																																							else
																																								if ( 0 == xfQQ && xlQQ == xhQQ )
																																							{
																																								return false;
																																							}
																																						}
																																						else
																																							if ( 0 == xfQQ && xlQQ == xhQQ )
																																						{
																																							return false;
																																						}
																																					}
																																					else
																																						if ( 0 == xfQQ && xlQQ == xhQQ )
																																					{
																																						return false;
																																					}
																																				}
																																				else
																																					if ( 0 == xfQQ && xlQQ == xhQQ )
																																				{
																																					return false;
																																				}
																																			}
																																			else
																																				if ( 0 == xfQQ && xlQQ == xhQQ )
																																			{
																																				return false;
																																			}
																																		}
																																		else
																																			if ( 0 == xfQQ && xlQQ == xhQQ )
																																		{
																																			return false;
																																		}
																																	}
																																	else
																																		if ( 0 == xfQQ && xlQQ == xhQQ )
																																	{
																																		return false;
																																	}
																																}
																																else
																																	if ( 0 == xfQQ && xlQQ == xhQQ )
																																{
																																	return false;
																																}
																															}
																															else
																																if ( 0 == xfQQ && xlQQ == xhQQ )
																															{
																																return false;
																															}
																														}
																														else
																															if ( 0 == xfQQ && xlQQ == xhQQ )
																														{
																															return false;
																														}
																													}
																													else
																														if ( 0 == xfQQ && xlQQ == xhQQ )
																													{
																														return false;
																													}
																												}
																												else
																													if ( 0 == xfQQ && xlQQ == xhQQ )
																												{
																													return false;
																												}
																											}
																											else
																												if ( 0 == xfQQ && xlQQ == xhQQ )
																											{
																												return false;
																											}
																										}
																										else
																											if ( 0 == xfQQ && xlQQ == xhQQ )
																										{
																											return false;
																										}
																									}
																									else
																										if ( 0 == xfQQ && xlQQ == xhQQ )
																									{
																										return false;
																									}
																								}
																								else
																									if ( 0 == xfQQ && xlQQ == xhQQ )
																								{
																									return false;
																								}
																							}
																							else
																								if ( 0 == xfQQ && xlQQ == xhQQ )
																							{
																								return false;
																							}
																						}
																						else
																							if ( 0 == xfQQ && xlQQ == xhQQ )
																						{
																							return false;
																						}
																					}
																					else
																						if ( 0 == xfQQ && xlQQ == xhQQ )
																					{
																						return false;
																					}
																				}
																				else
																					if ( 0 == xfQQ && xlQQ == xhQQ )
																				{
																					return false;
																				}
																			}
																			else
																				if ( 0 == xfQQ && xlQQ == xhQQ )
																			{
																				return false;
																			}
																		}
																		else
																			if ( 0 == xfQQ && xlQQ == xhQQ )
																		{
																			return false;
																		}
																	}
																	else
																		if ( 0 == xfQQ && xlQQ == xhQQ )
																	{
																		return false;
																	}
																}
																else
																	if ( 0 == xfQQ && xlQQ == xhQQ )
																{
																	return false;
																}
															}
															else
																if ( 0 == xfQQ && xlQQ == xhQQ )
															{
																return false;
															}
														}
														else
															if ( 0 == xfQQ && xlQQ == xhQQ )
														{
															return false;
														}
													}
													else
														if ( 0 == xfQQ && xlQQ == xhQQ )
													{
														return false;
													}
												}
												else
													if ( 0 == xfQQ && xlQQ == xhQQ )
												{
													return false;
												}
											}
											else
												if ( 0 == xfQQ && xlQQ == xhQQ )
											{
												return false;
											}
										}
										else
											if ( 0 == xfQQ && xlQQ == xhQQ )
										{
											return false;
										}
									}
									else
										if ( 0 == xfQQ && xlQQ == xhQQ )
									{
										return false;
									}
								}
								else
									if ( 0 == xfQQ && xlQQ == xhQQ )
								{
									return false;
								}
							}
							else
								if ( 0 == xfQQ && xlQQ == xhQQ )
							{
								return false;
							}
						}
						else
							if ( 0 == xfQQ && xlQQ == xhQQ )
						{
							return false;
						}
					}
					else
						if ( 0 == xfQQ && xlQQ == xhQQ )
					{
						return false;
					}
				}
				else
					if ( 0 == xfQQ && xlQQ == xhQQ )
				{
					return false;
				}
			}
			else
				if ( 0 == xfQQ && xlQQ == xhQQ )
			{
				return false;
			}
		}
		else
			if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			// Reached when the first alternative, XWvq, matched. None of the other fifty-nine
			// runs, and xlQQ keeps the position XWvq's scan reached.
			return false;
		}
		return false;
	}

	/// <summary>
	/// Uses the same ordered scheme as XIvq with two alternatives. It returns true only when both
	/// return true.
	/// </summary>
	private bool XJvq ( )
	{
		// Same local save as in XIvq. Both tries begin at this token, whatever the first try does
		// to xlQQ.
		ScriptToken saved = xlQQ;
		if ( LookaheadChoice10 ( ) )
		{
			xlQQ = saved;
			// Rewound so LookaheadChoice11 starts where LookaheadChoice10 started, not where
			// LookaheadChoice10's scan stopped.
			if ( LookaheadChoice11 ( ) )
			{
				// Neither alternative matched. xlQQ stays where LookaheadChoice11 left it, because
				// no rewind follows the last try.
				return true;
			}
			if ( 0 == xfQQ && xlQQ == xhQQ )
			{
				return false;
			}
		}
		else
			if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			// LookaheadChoice10 matched, so LookaheadChoice11 is never tried and the method
			// reports a match.
			return false;
		}
		return false;
	}

	/// <summary>
	/// Checks a single token of kind 19. Under the convention above, true means the token at the
	/// scan position is not of that kind.
	/// </summary>
	private bool XKvq ( )
	{
		// XMvq, XNvq, XPvq, XQvq, XRvq, XUvq and XVvq have this same shape with kinds 22, 23, 132,
		// 133, 134, 135 and 131. Each is a separate copy, so changing the kind in one of them
		// leaves the others as they are.
		if ( JJScanToken ( 19 ) )
		{
			return true;
		}
		// Reached when JJScanToken returned false for kind 19. XKvq passes that on as false, which
		// under this convention means a match.
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Passes one sub-rule's result through unchanged.
	/// </summary>
	private bool XLvq ( )
	{
		if ( LookaheadTermOperatorExpression ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Single-token check for kind 22, with the same result as XKvq: true when the token is not of
	/// that kind.
	/// </summary>
	private bool XMvq ( )
	{
		if ( JJScanToken ( 22 ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Single-token check for kind 23, built like XMvq.
	/// </summary>
	private bool XNvq ( )
	{
		if ( JJScanToken ( 23 ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Uses the same ordered scheme as XIvq over fifteen alternatives, each started from the saved
	/// xlQQ. It returns true only when all fifteen return true.
	/// </summary>
	private bool XOvq ( )
	{
		// Saved once. Each of the fifteen tries, LookaheadChoice12 through LookaheadChoice26, is
		// rewound to this token before it starts.
		ScriptToken saved = xlQQ;
		if ( LookaheadChoice12 ( ) )
		{
			xlQQ = saved;
			if ( LookaheadChoice13 ( ) )
			{
				xlQQ = saved;
				if ( LookaheadChoice14 ( ) )
				{
					xlQQ = saved;
					if ( LookaheadChoice15 ( ) )
					{
						xlQQ = saved;
						if ( LookaheadChoice16 ( ) )
						{
							xlQQ = saved;
							if ( LookaheadChoice17 ( ) )
							{
								xlQQ = saved;
								if ( LookaheadChoice18 ( ) )
								{
									xlQQ = saved;
									if ( LookaheadChoice19 ( ) )
									{
										xlQQ = saved;
										if ( LookaheadChoice20 ( ) )
										{
											xlQQ = saved;
											if ( LookaheadChoice21 ( ) )
											{
												xlQQ = saved;
												if ( LookaheadChoice22 ( ) )
												{
													xlQQ = saved;
													if ( LookaheadChoice23 ( ) )
													{
														xlQQ = saved;
														if ( LookaheadChoice24 ( ) )
														{
															xlQQ = saved;
															if ( LookaheadChoice25 ( ) )
															{
																xlQQ = saved;
																if ( LookaheadChoice26 ( ) )
																{
																	// None of the fifteen matched. xlQQ stays where
																	// LookaheadChoice26 stopped, because no rewind
																	// follows the last try.
																	return true;
																}
																if ( 0 == xfQQ && xlQQ == xhQQ )
																{
																	return false;
																}
															}
															else
																if ( 0 == xfQQ && xlQQ == xhQQ )
															{
																return false;
															}
														}
														else
															if ( 0 == xfQQ && xlQQ == xhQQ )
														{
															return false;
														}
													}
													else
														if ( 0 == xfQQ && xlQQ == xhQQ )
													{
														return false;
													}
												}
												else
													if ( 0 == xfQQ && xlQQ == xhQQ )
												{
													return false;
												}
											}
											else
												if ( 0 == xfQQ && xlQQ == xhQQ )
											{
												return false;
											}
										}
										else
											if ( 0 == xfQQ && xlQQ == xhQQ )
										{
											return false;
										}
									}
									else
										if ( 0 == xfQQ && xlQQ == xhQQ )
									{
										return false;
									}
								}
								else
									if ( 0 == xfQQ && xlQQ == xhQQ )
								{
									return false;
								}
							}
							else
								if ( 0 == xfQQ && xlQQ == xhQQ )
							{
								return false;
							}
						}
						else
							if ( 0 == xfQQ && xlQQ == xhQQ )
						{
							return false;
						}
					}
					else
						if ( 0 == xfQQ && xlQQ == xhQQ )
					{
						return false;
					}
				}
				else
					if ( 0 == xfQQ && xlQQ == xhQQ )
				{
					return false;
				}
			}
			else
				if ( 0 == xfQQ && xlQQ == xhQQ )
			{
				return false;
			}
		}
		else
			if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			// LookaheadChoice12 matched, so the other fourteen alternatives never run and xlQQ
			// keeps the position its scan reached.
			return false;
		}
		return false;
	}

	/// <summary>
	/// Performs the same single-token check, here for kind 132.
	/// </summary>
	private bool XPvq ( )
	{
		if ( JJScanToken ( 132 ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Kind 133, built like XPvq.
	/// </summary>
	private bool XQvq ( )
	{
		if ( JJScanToken ( 133 ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Kind 134, built like XPvq.
	/// </summary>
	private bool XRvq ( )
	{
		if ( JJScanToken ( 134 ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Returns LookaheadOptionalSequence's result as it is, so a true from the sub-rule is still a
	/// no-match here.
	/// </summary>
	private bool XSvq ( )
	{
		if ( LookaheadOptionalSequence ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Returns LookaheadToken128's result as it is, under the same true-means-no-match convention.
	/// </summary>
	private bool XTvq ( )
	{
		if ( LookaheadToken128 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Kind 135. Together, XVvq, XPvq, XQvq, XRvq and this method check kinds 131 to 135 with no
	/// gaps.
	/// </summary>
	private bool XUvq ( )
	{
		if ( JJScanToken ( 135 ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Kind 131, the lowest of the run checked by XVvq, XPvq, XQvq, XRvq and XUvq.
	/// </summary>
	private bool XVvq ( )
	{
		if ( JJScanToken ( 131 ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Each wrapper from here to XLwq passes one sub-rule's result through unchanged. XIvq tries
	/// them in the order it lists them.
	/// </summary>
	private bool XWvq ( )
	{
		// XWvq is the first alternative XIvq tries. A match here stops the search, even if a later
		// alternative would also have matched.
		if ( LookaheadFunction63 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XXvq ( )
	{
		if ( LookaheadFunction27 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XYvq ( )
	{
		if ( LookaheadFunction28 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XZvq ( )
	{
		if ( LookaheadFunction29 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// LookaheadFunction31 is tried before X2vq's LookaheadFunction30, so the numbers in these
	/// names do not give the try order. Only the order of the calls in XIvq does.
	/// </summary>
	private bool X1vq ( )
	{
		if ( LookaheadFunction31 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool X2vq ( )
	{
		if ( LookaheadFunction30 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool X3vq ( )
	{
		if ( LookaheadFunction32 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool X4vq ( )
	{
		if ( LookaheadFunction33 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool X5vq ( )
	{
		if ( LookaheadFunction34 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool X6vq ( )
	{
		if ( LookaheadFunction35 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// The order here is also 37 before 36, because X8vq follows this wrapper in XIvq.
	/// </summary>
	private bool X7vq ( )
	{
		if ( LookaheadFunction37 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool X8vq ( )
	{
		if ( LookaheadFunction36 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool X9vq ( )
	{
		if ( LookaheadFunction38 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xawq ( )
	{
		if ( LookaheadFunction39 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xbwq ( )
	{
		if ( LookaheadFunction40 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xcwq ( )
	{
		if ( LookaheadFunction41 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xdwq ( )
	{
		if ( LookaheadFunction42 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xewq ( )
	{
		if ( LookaheadFunction43 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// LookaheadFunction65 falls between LookaheadFunction43 and LookaheadFunction54 in the try
	/// order XIvq uses.
	/// </summary>
	private bool Xfwq ( )
	{
		if ( LookaheadFunction65 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xgwq ( )
	{
		if ( LookaheadFunction54 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xhwq ( )
	{
		if ( LookaheadFunction44 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xiwq ( )
	{
		if ( LookaheadFunction45 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xjwq ( )
	{
		if ( LookaheadFunction46 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xkwq ( )
	{
		if ( LookaheadFunction47 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xlwq ( )
	{
		if ( LookaheadFunction48 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xmwq ( )
	{
		if ( LookaheadFunction49 ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// From Xnwq to XLwq the wrappers call the routines XMtq through Xbuq instead of
	/// LookaheadFunction ones. They remain alternatives of XIvq, tried in the order listed there.
	/// </summary>
	private bool Xnwq ( )
	{
		if ( XMtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xowq ( )
	{
		if ( XNtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xpwq ( )
	{
		if ( XOtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xqwq ( )
	{
		if ( XPtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xrwq ( )
	{
		if ( XQtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xswq ( )
	{
		if ( XRtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xtwq ( )
	{
		if ( XStq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xuwq ( )
	{
		if ( XTtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xvwq ( )
	{
		if ( XUtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xwwq ( )
	{
		if ( XVtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xxwq ( )
	{
		if ( XWtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xywq ( )
	{
		if ( XXtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool Xzwq ( )
	{
		if ( XYtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XAwq ( )
	{
		if ( XZtq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XBwq ( )
	{
		if ( X1tq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XCwq ( )
	{
		if ( X2tq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XDwq ( )
	{
		if ( X3tq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XEwq ( )
	{
		if ( X4tq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XFwq ( )
	{
		if ( X5tq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XGwq ( )
	{
		if ( X6tq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XHwq ( )
	{
		if ( X7tq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XIwq ( )
	{
		if ( X8tq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XJwq ( )
	{
		if ( X9tq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	private bool XKwq ( )
	{
		if ( Xauq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// XLwq is the last X-named alternative. If it reports no match, XIvq tries LookaheadChoice01
	/// next.
	/// </summary>
	private bool XLwq ( )
	{
		if ( Xbuq ( ) )
		{
			return true;
		}
		if ( 0 == xfQQ && xlQQ == xhQQ )
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Builds a run of token kinds in xiQQ[0..x9PQ-1] and files each finished run in xaQQ once, for
	/// use in the expected-token list. Positions of 100 and above are ignored, so xiQQ is written
	/// at index 98 at most.
	/// </summary>
	private void JJAddErrorToken ( int _kind, int _pos )
	{
		// For example, position 100 returns at once, while position 99 can still extend a run of
		// length 98, writing index 98 of xiQQ.
		if ( _pos >= 100 )
		{
			return;
		}

		// A position one past the end of the run extends it. For example, run [7, 9] with kind 5
		// at position 3 becomes [7, 9, 5], and x9PQ becomes 3.
		if ( _pos == x9PQ + 1 )
		{
			// x9PQ is the run's length. The new kind lands at index _pos - 1, which equals the old
			// length, and the length then grows by one.
			xiQQ[ x9PQ++ ] = _kind;
		}
		else
			if ( x9PQ != 0 )
		{
			// Any other position closes the current run: a copy is stored, then the run is cut
			// back. For example, run [7, 9, 5] with kind 4 at position 2 stores [7, 9, 5] and
			// leaves [7, 4] with x9PQ 2. With an empty run, a position other than 1 records
			// nothing.
			xbQQ = new int[ x9PQ ];
			// The copy goes into a fresh array, so a run filed in xaQQ shares no storage with
			// xiQQ, which keeps being rewritten as later runs are built.
			for ( int i = 0;  i < x9PQ;  i++ )
			{
				xbQQ[ i ] = xiQQ[ i ];
			}
			// A run that matches a stored one in length and in every element counts as a duplicate
			// and is not added. Each distinct sequence therefore appears in xaQQ once.
			bool exists = false;
			// Each stored entry is compared in turn. Filing a run therefore costs more as more
			// runs are kept in xaQQ.
			for ( System.Collections.IEnumerator enumerator = xaQQ.GetEnumerator ( );  enumerator.MoveNext ( ); )
			{
				int[] oldentry = ( int[] ) ( enumerator.Current );
				// Entries of another length cannot be equal, so only equal-length entries are
				// compared element by element.
				if ( oldentry.Length == xbQQ.Length )
				{
					// Assumed equal until some element differs and turns it back to false.
					exists = true;
					for ( int i = 0;  i < xbQQ.Length;  i++ )
					{
						if ( oldentry[ i ] != xbQQ[ i ] )
						{
							exists = false;
							break;
						}

					}
					// A full match ends the search at the first duplicate found.
					if ( exists )
					{
						break;
					}

				}

			}
			if ( ! exists )
			{
				// The array added is xbQQ, the copy made above.
				xaQQ.Add ( xbQQ );
			}
			// Position 0 stores the run but writes no kind and leaves x9PQ unchanged.
			if ( _pos != 0 )
			{
				// The assignment inside the index sets x9PQ to _pos before the kind is written.
				// For example, run [7, 9, 5] with kind 8 at position 1 files [7, 9, 5] and leaves
				// [8] with x9PQ 1.
				xiQQ[ ( x9PQ = _pos ) - 1 ] = _kind;
			}

		}

	}

	/// <summary>
	/// Moves the cursor one token and checks its kind. The next token comes from xXcQ if lookahead
	/// has already read it; otherwise it is pulled from x7PQ and linked in. Each token is therefore
	/// read from the source once, and lookahead and consumption walk the same chain.
	/// </summary>
	private ScriptToken JJConsumeToken(int _kind)
	{
		// Kept so that a mismatch can put the cursor back exactly where it was.
		ScriptToken oldToken;
		// x1cQ is the current token and xXcQ its link to the next one. A null link means the next
		// token has not been read yet.
		if ((oldToken = x1cQ).xXcQ != null)
			x1cQ = x1cQ.xXcQ;
		else
			x1cQ = x1cQ.xXcQ = x7PQ.X9rq();
		// Any kind cached by XOwq belonged to the old position, so it is marked stale.
		xjQQ = - 1;
		// xsVQ is the token's kind, the same field XOwq returns. On a match, xdQQ and xcQQ
		// advance; on a mismatch, neither changes.
		if (x1cQ.xsVQ == _kind)
		{
			// xdQQ counts matched tokens. Call records compare their m_gen against it to tell live
			// from stale.
			xdQQ++;
			// On every 101st match (xcQQ climbs 1 to 101, then resets to 0), stale records drop
			// their start token. They then no longer hold the token chain behind the cursor in
			// memory.
			if (++xcQQ > 100)
			{
				xcQQ = 0;
				// Every slot of x8PQ and every record chained through m_next is checked. Records
				// that are still live keep m_first, which a replay by XPwq needs.
				for (int i = 0; i < x8PQ.Length; i++)
					for (ScriptParser.JJCalls c = x8PQ[i]; c != null; c = c.m_next)
						if (c.m_gen < xdQQ)
							c.m_first = null;
			}
			// On a match the cursor stays on the new token, and that token is returned to the
			// caller.
			return x1cQ;
		}
		// On a mismatch the cursor returns to the old token, so the position is unchanged. The
		// token already read stays linked in xXcQ and is not read again. xeQQ keeps the expected
		// kind for the exception built next.
		x1cQ = oldToken;
		xeQQ = _kind;

		// The cursor restore and xeQQ are set before this call, so both are already in place when
		// the exception is built. The caller gets no token on a mismatch.
		throw GenerateParseException ( );
	}

	/// <summary>
	/// Peeks at the kind of the token after x1cQ without moving the cursor. If that token has not
	/// been read yet, it is pulled from x7PQ and linked, so the later consume reuses it. The kind
	/// is cached in xjQQ, which JJConsumeToken resets to -1.
	/// </summary>
	private int XOwq ( )
	{
		// No token is consumed here: x1cQ stays put and xdQQ is not touched, so repeated peeks
		// return the same kind.
		if ( ( xTPQ = x1cQ.xXcQ ) == null )
		{
			// Reading and linking happen in one expression, so the token fetched here is the one
			// JJConsumeToken later finds in xXcQ.
			return xjQQ = ( x1cQ.xXcQ = x7PQ.X9rq ( ) ).xsVQ;
		}
		else
		{
			// The next token was already linked, so nothing is read from x7PQ.
			return xjQQ = xTPQ.xsVQ;
		}

	}

	/// <summary>
	/// Replays every lookahead still live at the current position. Each record's start token and
	/// lookahead amount are restored, and its routine runs again. xkQQ is true only during this
	/// replay, so code that tests it can tell a replay from a normal scan.
	/// </summary>
	private void XPwq ( )
	{
		// Set before any replay starts, so every routine rerun below sees it as true.
		xkQQ = true;
		// Walks slots 0 to 11. Each x8PQ entry in that range must be non-null, because the do loop
		// reads the first record before testing for null.
		for ( int i = 0;  i < 12;  i ++ )
		{
			// Head of slot i's list. JJSave reuses records whose m_gen is not above xdQQ, and this
			// loop reruns only those above it. A record is therefore replayed exactly while JJSave
			// refuses to reuse it.
			ScriptParser.JJCalls p = x8PQ[ i ];
			do
			{
				// Only records with m_gen above xdQQ are replayed; the others describe an earlier
				// position.
				if ( p.m_gen > xdQQ )
				{
					// xfQQ gets back the lookahead amount JJSave stored in m_arg.
					xfQQ = p.m_arg;
					// xhQQ and xlQQ both start at the saved token, which is x1cQ as it was when
					// JJSave ran.
					xhQQ = xlQQ = p.m_first;
					// The slot number selects the routine, and the mapping is not in name order. A
					// routine must save under the slot listed here, or its replay runs the wrong
					// scan.
					switch ( i )
					{
						// Each case calls one routine as a statement and discards any result, so a
						// replay only repeats the scan and decides nothing in this method.
						case  0 : 
							JJ3_1 ( );
							break;
						case  1 : 
							LookaheadToken122Then123 ( );
							break;
						case  2 : 
							LookaheadToken122Then126 ( );
							break;
						case  3 : 
							LookaheadToken122Then125 ( );
							break;
						case  4 : 
							LookaheadToken122Then127 ( );
							break;
						case  5 : 
							LookaheadTermThenToken103 ( );
							break;
						case  6 : 
							LookaheadCast123 ( );
							break;
						case  7 : 
							LookaheadCast124 ( );
							break;
						case  8 : 
							LookaheadCast125 ( );
							break;
						case  9 : 
							JJ3_10 ( );
							break;
						case  10 : 
							JJ3_11 ( );
							break;
						case  11 : 
							LookaheadToken21 ( );
							break;

					}

				}

				// Stale records are walked past as well; only the m_gen test above decides whether
				// a record is rerun.
				p = p.m_next;
			}
			while ( p != null );
		}

		// Cleared only after all twelve slots are done, so scans that follow see it as false.
		xkQQ = false;
	}

	/// <summary>
	/// Files a replay record in slot _index, with _xla as the lookahead amount and the current
	/// token as the start. XPwq reruns the record while it stays live. For example, xdQQ 10, _xla 1
	/// and xfQQ 0 give m_gen 11, so the record is live until one more token is consumed.
	/// </summary>
	private void JJSave ( int _index, int _xla )
	{
		// x8PQ[_index] must already hold a record, because it is read before any null test.
		ScriptParser.JJCalls p = x8PQ[ _index ];
		// Walks to the first record that is no longer live (m_gen not above xdQQ) and reuses it.
		// Live records are skipped so their replay data survives.
		while ( p.m_gen > xdQQ )
		{
			// Every record in the list is still live, so a new one is appended. Records are never
			// removed, so a list grows to the most records that were live at once.
			if ( p.m_next == null )
			{
				// The appended record is filled by the three assignments after the loop, the same
				// way as a reused one.
				p = p.m_next = new ScriptParser.JJCalls ( );
				break;
			}

			// This record is still live, so the walk moves on to the next one in the list.
			p = p.m_next;
		}

		// The record stays live while xdQQ is below m_gen. For example, xdQQ 40, _xla 3 and xfQQ 1
		// give 42. XPwq replays the record and JJSave keeps it until two more tokens are consumed.
		// The sweep in JJConsumeToken clears its start token only once xdQQ passes 42.
		p.m_gen = xdQQ + _xla - xfQQ;
		// This is the token the cursor stood on when the lookahead began; XPwq restarts the scan
		// from here.
		p.m_first = x1cQ;
		// Kept so that a replay runs with the same lookahead amount as the first run.
		p.m_arg = _xla;
	}

}
