/*
 * Course with its dates and address; StrStartDate and StrEndDate give labelled texts with the date
 * as dd/MM/yyyy.
 */
using System;

namespace BelriTia.Model
{
    public class Curso
    {
        public string DisplayName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string UrlCurso { get; set; }

        public string StrStartDate => "Início: " + StartDate.ToString("dd/MM/yyyy");
        public string StrEndDate => "Término: " + EndDate.ToString("dd/MM/yyyy");
    }
}
