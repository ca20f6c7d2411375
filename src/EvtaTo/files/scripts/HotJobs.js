// HotJobs: the upload's script for this job site, played by IXHT.WebBrowsHostPl ("pl").
// Searches the site for the keyword, state and city, page by page, opens each job listed and
// saves its fields.
var fields = ['jtitle', 'company', 'location', 'postid', 'jobid', 'status', 'industry', 'refcode',
	'salary', 'qualifications', 'education', 'contactinfo', 'contemail', 'description'];
var search = pl.baseUrl + 'HotJobs/search?kw=' + encodeURIComponent(pl.keyword) + '&state=' +
	encodeURIComponent(pl.state) + '&city=' + encodeURIComponent(pl.city) + '&page=';
for (var page = 1; !pl.stopped() && pl.navigate(search + page); page++) {
	var jobs = pl.links('job');
	var more = pl.links('next').length > 0;
	for (var i = 0; i < jobs.length && !pl.stopped(); i++) {
		if (pl.navigate(jobs[i])) {
			var job = { jurl: jobs[i] };
			for (var f = 0; f < fields.length; f++) {
				job[fields[f]] = pl.text(fields[f]);
			}
			pl.saveJob(job);
		}
	}
	if (!more) {
		break;
	}
}
