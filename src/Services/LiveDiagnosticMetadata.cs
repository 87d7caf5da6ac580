/*
 * Holds a page's HTML, response details, security-header flags and TLS certificate facts as
 * settable properties with non-null defaults, so an unfilled instance reads as empty strings and
 * fixed values.
 */
using Ultimate_SEO_Checker.Models;
using System.Net.Http;
using HtmlAgilityPack;
using System.Net.Mail;
using System.Text.Json;
using System.Security.Cryptography;

namespace Ultimate_SEO_Checker.Services;

public class LiveDiagnosticMetadata
{
    public string Html { get; set; } = string.Empty;
    /// <summary>
    /// Starts at 200, so a status never assigned reads as success.
    /// </summary>
    public int StatusCode { get; set; } = 200;
    public string FinalUrl { get; set; } = string.Empty;
    public long TtfbMs { get; set; } = 320L;
    public string ProtocolVersion { get; set; } = "HTTP/1.1";
    public string ContentEncoding { get; set; } = string.Empty;
    public string CacheControl { get; set; } = string.Empty;
    public string ETag { get; set; } = string.Empty;
    public string Server { get; set; } = string.Empty;
    public bool HasHsts { get; set; } = false;
    public bool HasXContentType { get; set; } = false;
    public bool HasXFrame { get; set; } = false;
    public bool HasCsp { get; set; } = false;
    public string SslIssuer { get; set; } = string.Empty;
    /// <summary>
    /// Starts at 90 with SslValid true, so unset certificate data reads as valid.
    /// </summary>
    public int SslDaysRemaining { get; set; } = 90;
    public bool SslValid { get; set; } = true;
}
