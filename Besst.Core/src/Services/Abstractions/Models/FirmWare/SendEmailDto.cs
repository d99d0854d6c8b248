/*
 * Email request data: a list of recipient addresses, a template name, a subject, and an EmailData
 * object holding a name and a time.
 */
using System.Collections.Generic;
using System;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class SendEmailDto
    {
        public List<string> ToAddresses { get; set; }
        public EmailData Data { get; set; }
        public string Template { get; set; }
        public string Subject { get; set; }
    }

    public class EmailData
    {
        public string Name { get; set; }
        public DateTime Time { get; set; }
    }
}
