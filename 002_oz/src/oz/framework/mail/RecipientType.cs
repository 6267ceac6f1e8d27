/*
 * Lists the kinds of mail recipient, numbered 1 to 3, and exposes them to script through
 * JScriptMember.
 */
using System.Net.Mail;

using oz.script.js;
using oz.framework.timer;
using oz.framework.log;
using oz.framework.engine;
using oz.framework.db;
using oz.framework.threadpool;
using oz.framework.exception;
using oz.framework.resource;
using oz.framework.var.index;
using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.script;
using oz.framework.var;
using oz.framework.lang;
using oz.framework.errorcode;
using oz.framework.config;
using oz.framework.mail;

namespace oz.framework.mail {
  [JScriptMember]
  public enum RecipientType {
    /// <summary>
    /// Script code sees these members as TO, CC and BCC rather than by their C# names.
    /// </summary>
    [JScriptProperty("TO")]
    To = 1,
    [JScriptProperty("CC")]
    CarbonCopy = 2,
    [JScriptProperty("BCC")]
    BlindCarbonCopy =3,
  }
}
