/*
 * Exception for data module manager failures, carrying an OZErrorCode and message.
 */
using System;

using oz.framework.cp;
using oz.framework.errorcode;

class DataModuleManagerException : OZCPException {
    public DataModuleManagerException(OZErrorCode errorCode, String msg) : base(errorCode, msg) { }
}
