/*
 * Assembles an OZZ container from per-report byte streams. Callers queue form, data, modification
 * and parameter streams, optionally set a password and the memo flag, and then call Save. Saving
 * first fills file.Header: it hashes the concatenated form, data and parameter bytes and derives a
 * password digest from them. It then writes a fixed-order header, followed by four entries per
 * queued form through zqeZ. The four lists are read together by index, so the order of the
 * SetInput, SetModification and SetParameter calls decides which entries belong to the same
 * report.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using oz.util;
using znkZ = HashUtil;
using zhbZ = OzzFileException;

namespace oz.file
{
    class OZZFileBuilder : zebZ
    {
        private zibZ version;
        private zgbZ file;

        private bool memoAllowed;// memo입력이 허용 되었는지
        /// <summary>
        /// Null when the parameterless constructor is used; only the parameterless Save reads it.
        /// </summary>
        private string fileLocation = null;
        private String filePassword;

        public OZZFileBuilder() : this(null) { }
        public OZZFileBuilder(String fileLocation)
        {
            this.fileLocation = fileLocation;
            file = new zgbZ();
            version = new zibZ(1, 1, 1, 3);
            file.Header.Version = version;
        }

        /// <summary>
        /// createHeader fills these by concatenating every queued stream of one kind; they are
        /// hashed for the header, and the modification one also becomes file.Modification.
        /// </summary>
        MemoryStream modificationBuffer = new MemoryStream();
        MemoryStream formBuffer = new MemoryStream();
        MemoryStream dataBuffer = new MemoryStream();
        MemoryStream parameterBuffer = new MemoryStream();

        /// <summary>
        /// saveOZZ reads these parallel lists by the same index, so entry i of each belongs to one
        /// report. modifications and parameters need at least as many items as forms, or the
        /// indexer throws and saveOZZ rethrows it as zhbZ.
        /// </summary>
        IList forms = new ArrayList();
        IList datas = new ArrayList();
        IList modifications = new ArrayList();
        IList parameters = new ArrayList();

        /// <summary>
        /// Form and data are queued as a pair, which keeps forms and datas the same length; the
        /// streams are held by reference and read only when saving.
        /// </summary>
        public void SetInput(MemoryStream form, MemoryStream data)
        {
            forms.Add(form);
            datas.Add(data);
        }

        public void SetModification(MemoryStream mod)
        {
            modifications.Add(mod);
        }

        public void SetParameter(MemoryStream parameter)
        {
            parameters.Add(parameter);
        }

        public bool MemoAllowed
        {
            set { memoAllowed = value; }
        }

        public String Password
        {
            set { filePassword = value; }
        }

        /// <summary>
        /// Writes to the constructor's fileLocation with the password given through Password, so
        /// HasPassword ends up false when none was set.
        /// </summary>
        public Boolean Save()
        {
            using (var temp = OZFile.CreateFile(fileLocation))
            {
                return Save(temp, filePassword);
            }
        }

        public zgbZ File
        {
            get
            {
                return file;
            }
        }


        public IDictionary Pages
        {
            set
            {
            }
        }

        public void InputTitle(String title)
        {
        }

        /// <summary>
        /// Wraps output in a BufferedStream; it always returns true because failures surface as
        /// exceptions from saveOZZ.
        /// </summary>
        public Boolean Save(Stream output, string password)
        {
            Stream bos = new BufferedStream(output);
            saveOZZ(bos, password);
            return true;
        }

        private void saveOZZ(Stream target, String password)
        {
            // The header must be filled before anything is written, since the digests written
            // below are computed there.
            createHeader(password);
            zdbZ ohf = file.Header;
            // Header layout: the bytes of "OZZ", the version bytes, one flag byte, then six
            // digests in the order version, password, form, data, modification, parameter.
            byte[] ol = OZString.ToByteArray("OZZ");
            target.Write(ol, 0, ol.Length);
            byte[] options = ohf.Version.GetBytes();
            target.Write(options, 0, options.Length);
            target.WriteByte(ohf.Flag);
            target.Write(ohf.VersionMessageDigest, 0, ohf.VersionMessageDigest.Length);
            target.Write(ohf.PasswordMessageDigest, 0, ohf.PasswordMessageDigest.Length);
            target.Write(ohf.FormMessageDigest, 0, ohf.FormMessageDigest.Length);
            target.Write(ohf.DataMessageDigest, 0, ohf.DataMessageDigest.Length);
            target.Write(ohf.ModificationMessageDigest, 0, ohf.ModificationMessageDigest.Length);
            target.Write(ohf.ParameterMessageDigest, 0, ohf.ParameterMessageDigest.Length);
            target.Flush();

            // Everything after the header goes through zqeZ, which is built on the same target
            // stream.
            zqeZ ojm = new zqeZ(target);
            try
            {
                zleZ oe;
                for (int i = 0; i < forms.Count; i++)
                {
                    MemoryStream mform = (MemoryStream)forms[i];
                    MemoryStream mdata = (MemoryStream)datas[i];
                    MemoryStream mmodi = (MemoryStream)modifications[i];
                    MemoryStream mparameter = (MemoryStream)parameters[i];

                    // Entry names join a letter per kind with the index, so the second report (i =
                    // 1) yields a1, b1, c1 and d1.
                    oe = new zleZ("a" + i);
                    oe.Size = mform.Length;
                    ojm.PutNextEntry(oe);
                    // GetBuffer exposes the whole backing array, which can be longer than the
                    // content, so only Length bytes are written.
                    ojm.Write(mform.GetBuffer(), 0, (int)mform.Length);

                    oe = new zleZ("b" + i);
                    oe.Size = mdata.Length;
                    ojm.PutNextEntry(oe);
                    ojm.Write(mdata.GetBuffer(), 0, (int)mdata.Length);

                    oe = new zleZ("c" + i);
                    oe.Size = mmodi.Length;
                    ojm.PutNextEntry(oe);
                    ojm.Write(mmodi.GetBuffer(), 0, (int)mmodi.Length);

                    oe = new zleZ("d" + i);
                    oe.Size = mparameter.Length;
                    ojm.PutNextEntry(oe);
                    ojm.Write(mparameter.GetBuffer(), 0, (int)mparameter.Length);
                }

            }
            catch (Exception e)
            {
                // Any failure, including a modifications or parameters list shorter than forms, is
                // rethrown as zhbZ carrying only the original message.
                throw new zhbZ(e.Message);
            }
            finally
            {
                // Runs on both the success and failure paths, so the trailing zqeZ calls and the
                // flush always happen in this order.
                ojm.XKlq();
                target.Flush();
                ojm.Finish();
            }
        }

        private void createHeader(String password)
        {
            // A missing password is treated as empty so that the length test and hashing below
            // never see null.
            if (password == null) password = string.Empty;

            foreach (MemoryStream item in forms)
            {
                formBuffer.Write(item.GetBuffer(), 0, (int)item.Length);
            }
            foreach (MemoryStream item in datas)
            {
                dataBuffer.Write(item.GetBuffer(), 0, (int)item.Length);
            }
            foreach (MemoryStream item in modifications)
            {
                modificationBuffer.Write(item.GetBuffer(), 0, (int)item.Length);
            }

            // When no modification stream has content, a minimal empty report XML is stored
            // instead.
            if (modificationBuffer.Length > 0)
            {
                file.Modification = modificationBuffer.ToArray();
            }
            else
            {
                file.Modification = CreateEmptyModification();
            }

            foreach (MemoryStream item in parameters)
            {
                parameterBuffer.Write(item.GetBuffer(), 0, (int)item.Length);
            }

            zdbZ ohf = file.Header;
            ohf.Version = version;
            // True exactly when the password has at least one character.
            ohf.HasPassword = !(0 == password.Length);
            ohf.MemoAllowed = memoAllowed;
            //first version digest
            String m_msg = "JALTALIN Co., LTD. For OZZ Editor #1";
            ohf.VersionMessageDigest = znkZ.Hash(OZString.ToByteArray(m_msg));
            ohf.FormMessageDigest = znkZ.Hash(formBuffer.ToArray());
            ohf.DataMessageDigest = znkZ.Hash(dataBuffer.ToArray());
            byte[] op = OZString.ToByteArray(memoAllowed ? "true" : "false");
            // This digest covers only the memo flag, as the text "true" or "false", not the
            // modification bytes.
            ohf.ModificationMessageDigest = znkZ.Hash(op);
            ohf.ParameterMessageDigest = znkZ.Hash(parameterBuffer.ToArray());
            {
                byte[] m_hash1 = znkZ.Hash(OZString.ToByteArray(password));
                ohf.PasswordMessageDigest = (byte[])OZCollection.Merge(typeof(byte),
                        znkZ.Hash(znkZ.Hash(m_hash1)),
                        znkZ.Hash(ohf.FormMessageDigest),
                        znkZ.Hash(ohf.DataMessageDigest),
                        znkZ.Hash(ohf.ParameterMessageDigest)
                );
                // The stored password digest is the hash of the password hash concatenated with
                // the form, data and parameter digests, which ties it to the content as well as to
                // the password.
                ohf.PasswordMessageDigest = znkZ.Hash((byte[])OZCollection.Merge(typeof(byte),
                        m_hash1,
                        ohf.FormMessageDigest,
                        ohf.DataMessageDigest,
                        ohf.ParameterMessageDigest
                ));

            }
        }

        /// <summary>
        /// Builds XML with an OZMODI version 1.0 root holding an empty REPORT element; it is used
        /// when there is no modification content.
        /// </summary>
        private byte[] CreateEmptyModification()
        {
            return OZString.ToByteArray("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                    "<OZMODI VERSION=\"1.0\">\n" +
                    "<REPORT>\n" +
                    "</REPORT>\n" +
                    "</OZMODI>\n");
        }

    }
}
