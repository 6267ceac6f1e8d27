using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using oz.framework.resource;

/**
 * VALNOLIN ODI JScript 스크립트 코드에 대한 정적 텍스트 검사 유틸리티.
 * 
 * 스크립트가 실행되기 전
 * 위험 API 호출 패턴을 사전에 감지하여 SecurityException을 발생시킨다.
 * 
 * 주석을 사전에 제거하여 난독화 우회를 차단하고,
 * Unicode 및 16진수 이스케이프 시퀀스를 해석하여
 * 인코딩된 우회 공격도 차단한다.
 */
public static class OZJsSecurityValidator
{
    /** 블록된 패턴과 설명 쌍 */
    private class BlockRule
    {
        /// <summary>
        /// Pairs one pattern with its message; each rule keeps its own compiled Regex, so the
        /// pattern is parsed once per process, not once per call.
        /// </summary>
        private String _pattern;
        private String _description;
        private Regex _regex;

        public BlockRule(String pattern, String description)
        {
            _pattern = pattern;
            _description = description;
            // IgnoreCase makes "wscript.shell" and "WSCRIPT.SHELL" match alike; a pattern can
            // switch it off inline with (?-i), as the Function rule does.
            _regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        public String Pattern
        {
            get { return _pattern; }
        }

        public String Description
        {
            get { return _description; }
        }

        public Boolean Matches(String text)
        {
            return _regex.IsMatch(text);
        }
    }

    /** 정적으로 초기화된 블록 규칙 목록 */
    private static readonly List<BlockRule> _blockRules = InitBlockRules();

    /// <summary>
    /// Validate reports only the first matching rule in list order. System.Reflection comes before
    /// System.Reflection.Emit, so text containing the latter is reported with the reflection
    /// description.
    /// </summary>
    private static List<BlockRule> InitBlockRules()
    {
        List<BlockRule> rules = new List<BlockRule>();

        // ── 프로세스 실행 차단 ──
        rules.Add(new BlockRule(@"System\.Diagnostics\.Process", "Blocked process execution via System.Diagnostics.Process"));
        rules.Add(new BlockRule(@"ProcessStartInfo", "Blocked process configuration via ProcessStartInfo"));
        rules.Add(new BlockRule(@"WScript\.Shell", "Blocked WScript shell command execution"));
        rules.Add(new BlockRule(@"Scripting\.FileSystemObject", "Blocked FSO-based file access"));
        rules.Add(new BlockRule(@"Shell\.Application", "Blocked Shell.Application command execution"));

        // ── 파일시스템 직접 접근 차단 ──
        rules.Add(new BlockRule(@"System\.IO\.", "Blocked filesystem access via System.IO"));
        rules.Add(new BlockRule(@"StreamWriter", "Blocked file write via StreamWriter"));
        rules.Add(new BlockRule(@"StreamReader", "Blocked file read via StreamReader"));
        rules.Add(new BlockRule(@"Directory\.", "Blocked directory operations"));
        rules.Add(new BlockRule(@"Path\.", "Blocked path operations"));

        // ── 리플렉션 차단 ──
        rules.Add(new BlockRule(@"System\.Reflection", "Blocked reflection access"));
        rules.Add(new BlockRule(@"Assembly\.Load", "Blocked assembly loading"));
        rules.Add(new BlockRule(@"Activator\.CreateInstance", "Blocked dynamic object creation"));
        rules.Add(new BlockRule(@"Type\.GetType", "Blocked dynamic type resolution"));
        // Matches only an empty-argument call such as x.GetType(); Type.GetType with a name is
        // caught by the rule above.
        rules.Add(new BlockRule(@"GetType\s*\(\s*\)", "Blocked type discovery via GetType()"));

        // ── 네트워크 직접 접근 차단 ──
        rules.Add(new BlockRule(@"System\.Net\.", "Blocked network access via System.Net"));
        rules.Add(new BlockRule(@"WebClient", "Blocked HTTP access via WebClient"));
        rules.Add(new BlockRule(@"HttpWebRequest", "Blocked HTTP access via HttpWebRequest"));
        rules.Add(new BlockRule(@"TcpClient", "Blocked TCP access via TcpClient"));
        rules.Add(new BlockRule(@"WebRequest\.Create", "Blocked web request creation"));

        // ── 런타임 코드 컴파일 차단 ──
        rules.Add(new BlockRule(@"System\.CodeDom", "Blocked runtime code compilation"));
        rules.Add(new BlockRule(@"System\.Reflection\.Emit", "Blocked IL code emission"));
        rules.Add(new BlockRule(@"CSharpCodeProvider", "Blocked C# runtime compilation"));
        rules.Add(new BlockRule(@"CompileAssemblyFrom", "Blocked assembly compilation"));

        // ── 레지스트리 차단 ──
        rules.Add(new BlockRule(@"Microsoft\.Win32\.Registry", "Blocked Windows registry access"));
        rules.Add(new BlockRule(@"RegistryKey", "Blocked Windows registry key access"));

        // ── Environment·현재 프로세스 조작 차단 ──
        rules.Add(new BlockRule(@"Environment\.Exit", "Blocked Environment.Exit() call"));
        rules.Add(new BlockRule(@"Environment\.GetEnvironmentVariable", "Blocked environment variable access"));

        // ── P/Invoke 차단 ──
        rules.Add(new BlockRule(@"DllImport", "Blocked P/Invoke native DLL access"));
        rules.Add(new BlockRule(@"Marshal\.", "Blocked unmanaged memory access via Marshal"));
        rules.Add(new BlockRule(@"System\.Runtime\.InteropServices", "Blocked interop services access"));

        // ── eval/Function 기반 우회 차단 ──
        rules.Add(new BlockRule(@"eval\s*\(", "Blocked dynamic code execution via eval()"));
        rules.Add(new BlockRule(@"Microsoft\.JScript\.Eval", "Blocked nested JScript eval execution"));
        // (?-i) turns case-insensitivity off for this pattern only, so an ordinary "function ("
        // declaration passes and only the capitalised Function constructor is blocked.
        rules.Add(new BlockRule(@"(?-i)Function\s*\(", "Blocked dynamic function creation via Function constructor"));
        rules.Add(new BlockRule(@"VsaEngine", "Blocked direct VsaEngine access from script"));

        // ── 파워셸/외부 프로세스 호출 차단 ──
        rules.Add(new BlockRule(@"new\s+ActiveXObject", "Blocked ActiveX/COM object creation"));
        rules.Add(new BlockRule(@"CreateObject\s*\(", "Blocked COM object creation via CreateObject"));
        rules.Add(new BlockRule(@"GetObject\s*\(", "Blocked COM object access via GetObject"));
        rules.Add(new BlockRule(@"powershell", "Blocked PowerShell invocation"));
        rules.Add(new BlockRule(@"cmd\.exe", "Blocked cmd.exe invocation"));
        rules.Add(new BlockRule(@"cmd\s*/c", "Blocked cmd /c command execution"));
        rules.Add(new BlockRule(@"/bin/sh", "Blocked /bin/sh shell invocation"));
        rules.Add(new BlockRule(@"/bin/bash", "Blocked /bin/bash shell invocation"));

        return rules;
    }

    /**
     * 스크립트 텍스트에 대한 사전 보안 검증 수행.
     * 
     * 프로세스 실행, 파일 시스템 직접 접근, 리플렉션,
     * 네트워크 직접 접근 등 위험 API 호출 패턴을 검사한다.
     * 
     * 주석 제거, Unicode/16진수 이스케이프 해독, 문자열 연결,
     * 대소문자 변경 등 난독화 우회 기법에 대한 방어도 수행한다.
     *
     * @param scriptText 검사할 JScript 코드 문자열
     * @throws SecurityException 위험 패턴 감지 시 발생
     */
    public static void Validate(String scriptText)
    {
        // Null or empty text is never checked and never throws, so IsDangerous reports false for
        // it.
        if (scriptText == null || scriptText.Length == 0)
        {
            return;
        }

        // 1단계: 주석 제거 — 주석 내 우회를 원천 차단
        String cleanText = RemoveComments(scriptText);

        // 2단계: Unicode 이스케이프(\u0000형) 해독
        cleanText = DecodeUnicodeEscapes(cleanText);

        // 3단계: 16진수 이스케이프(\x00형) 해독
        cleanText = DecodeHexEscapes(cleanText);

        // 4단계: 문자열 연결(+) 공백 패턴 재조합
        cleanText = Regex.Replace(cleanText, @"""\s*\+\s*""", "");

        // 5단계: 블록 규칙 패턴 매칭 검사
        int i;
        for (i = 0; i < _blockRules.Count; i++)
        {
            BlockRule rule = _blockRules[i];
            if (rule.Matches(cleanText))
            {
                String violationMsg = String.Format(
                    "[VALNOLIN-SEC] ODI script security violation blocked: {0} (pattern: {1})",
                    rule.Description, rule.Pattern);
                // Written to standard error before the throw, so the violation still shows when a
                // caller such as IsDangerous swallows the exception.
                Console.Error.WriteLine(violationMsg);
                throw new SecurityException(violationMsg);
            }
        }
    }

    /**
     * 스크립트에 위험 패턴이 포함되어 있는지 예외 없이 확인한다.
     *
     * @param scriptText 검사할 JScript 코드 문자열
     * @return 위험 패턴이 존재하면 true, 없으면 false
     */
    public static Boolean IsDangerous(String scriptText)
    {
        // Only SecurityException is turned into true; any other exception from Validate reaches
        // the caller.
        try
        {
            Validate(scriptText);
            return false;
        }
        catch (SecurityException)
        {
            return true;
        }
    }

    /**
     * JScript 주석(한 줄 주석 // 및 블록 주석 / * * /)을 모두 제거한다.
     * 주석 내 난독화된 코드가 검증을 통과하는 것을 방지한다.
     */
    private static String RemoveComments(String text)
    {
        // 블록 주석 /* ... */ 및 한 줄 주석 // ... 제거 (문자열 리터럴 내부는 유지)
        text = Regex.Replace(text, @"(""(?:\\.|[^""\\\n])*""|'(?:\\.|[^'\\\n])*')|/\*[\s\S]*?\*/|//[^\n]*",
            m => m.Groups[1].Success ? m.Value : " ");
        return text;
    }

    /**
     * Unicode 이스케이프 시퀀스(\uXXXX)를 실제 문자로 해석한다.
     */
    private static String DecodeUnicodeEscapes(String text)
    {
        StringBuilder sb = new StringBuilder(text.Length);
        int idx = 0;
        while (idx < text.Length)
        {
            if (idx + 5 < text.Length && text[idx] == '\\' && text[idx + 1] == 'u')
            {
                try
                {
                    int charVal = Convert.ToInt32(text.Substring(idx + 2, 4), 16);
                    sb.Append((char)charVal);
                    idx += 6;
                }
                catch (FormatException)
                {
                    sb.Append(text[idx]);
                    idx++;
                }
            }
            else
            {
                sb.Append(text[idx]);
                idx++;
            }
        }
        return sb.ToString();
    }

    /**
     * 16진수 이스케이프 시퀀스(\xNN)를 실제 문자로 해석한다.
     */
    private static String DecodeHexEscapes(String text)
    {
        StringBuilder sb = new StringBuilder(text.Length);
        int idx = 0;
        while (idx < text.Length)
        {
            // Needs the four characters of \xNN. Example: "\x41" becomes "A". Two digits limit the
            // result to 0 to 0xFF.
            if (idx + 3 < text.Length && text[idx] == '\\' && text[idx + 1] == 'x')
            {
                try
                {
                    int charVal = Convert.ToInt32(text.Substring(idx + 2, 2), 16);
                    sb.Append((char)charVal);
                    idx += 4;
                }
                catch (FormatException)
                {
                    sb.Append(text[idx]);
                    idx++;
                }
            }
            else
            {
                sb.Append(text[idx]);
                idx++;
            }
        }
        return sb.ToString();
    }
}
